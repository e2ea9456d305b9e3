using System.Windows;

namespace MelroRio.SyncUtility
{
    public partial class App : Application
    {
    }
}
