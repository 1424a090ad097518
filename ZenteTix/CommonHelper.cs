/*
 * The actions' log. Each message goes to the installer's log through the session when one is
 * given (deferred actions pass none), and always to <product>CustomActions.log in the temp
 * folder, where the support tool collects it. With arguments the message is a format string.
 */
using System;
using System.IO;
using DRAREREX.Framework.UI.OEM;
using Microsoft.Deployment.WindowsInstaller;

namespace ZenteTix
{
    public static class CommonHelper
    {
        public static string LogFilePath
        {
            get { return Path.Combine(Path.GetTempPath(), OemParameters.FilepathSafeProductName + "CustomActions.log"); }
        }

        public static void Log(Session session, string message, params object[] args)
        {
            if (args.Length > 0)
                message = string.Format(message, args);
            if (session != null)
                session.Log(message);
            try
            {
                File.AppendAllText(LogFilePath, string.Format("[{0:yyyy-MM-dd HH:mm:ss}] {1}{2}", DateTime.Now, message, Environment.NewLine));
            }
            catch (IOException)
            {
            }
        }
    }
}
