// Stand-in for the attendance API that MelroRio.SyncUtility posts to (MainWindow.SendDataToApi).
// It is not the real service: it listens on loopback only, checks the x-API-Key header and the
// shape of the body that ProcessLogs builds, prints each employee-day and stores nothing.
// Usage: AttendanceApi <port> <api-key>
using System.Globalization;
using System.Net;
using System.Text.Json;

if (args.Length != 2 || !int.TryParse(args[0], out var port))
{
    Console.Error.WriteLine("Usage: AttendanceApi <port> <api-key>");
    return 1;
}
var apiKey = args[1];

var builder = WebApplication.CreateBuilder();
builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
// Keeps the console to the start-up lines and what arrives.
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

app.MapPost("/{**path}", async (HttpRequest request) =>
{
    if (request.Headers["x-API-Key"] != apiKey)
    {
        return Answer(401, "Invalid API key");
    }

    string body;
    using (var reader = new StreamReader(request.Body))
    {
        body = await reader.ReadToEndAsync();
    }

    var lines = new List<string>();
    int punches = 0;
    try
    {
        using var document = JsonDocument.Parse(body);
        if (document.RootElement.ValueKind != JsonValueKind.Array)
        {
            return Answer(400, "The body must be an array of employee-days");
        }

        foreach (var entry in document.RootElement.EnumerateArray())
        {
            if (entry.ValueKind != JsonValueKind.Object
                || !entry.TryGetProperty("employeeCode", out var employeeCode) || employeeCode.ValueKind != JsonValueKind.String
                || !entry.TryGetProperty("date", out var date) || !TryReadDate(date, out var day)
                || !entry.TryGetProperty("logs", out var logs) || logs.ValueKind != JsonValueKind.Array)
            {
                return Answer(400, "Each entry needs employeeCode, date and logs");
            }

            var times = new List<string>();
            foreach (var log in logs.EnumerateArray())
            {
                if (log.ValueKind != JsonValueKind.Object
                    || !log.TryGetProperty("logDate", out var logDate) || !TryReadDate(logDate, out var punch))
                {
                    return Answer(400, $"A log of employee {employeeCode.GetString()} has no valid logDate");
                }
                times.Add(punch.ToString("HH:mm:ss", CultureInfo.InvariantCulture));
            }

            punches += times.Count;
            lines.Add($"{request.Headers["x-Authority"]} {employeeCode.GetString()} {day:yyyy-MM-dd}: {string.Join(", ", times)}");
        }
    }
    catch (JsonException ex)
    {
        return Answer(400, $"The body is not JSON: {ex.Message}");
    }

    lines.ForEach(Console.WriteLine);
    return Answer(200, $"{lines.Count} entries, {punches} punches received");
});

app.Run();
return 0;

static IResult Answer(int status, string message) =>
    Results.Json(new { isSuccess = status == 200, status, message }, statusCode: status);

static bool TryReadDate(JsonElement element, out DateTime value)
{
    value = default;
    return element.ValueKind == JsonValueKind.String
        && DateTime.TryParse(element.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value);
}
