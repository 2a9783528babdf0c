/*
 * Windows Installer custom action that reads the UNINSTALLURL session property and passes it to
 * C2Common.HyperlinkNavigator.Open; any exception is written to the installer log and reported as
 * NotExecuted rather than thrown.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;

namespace TaskWorkflowSetupCA
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult UninstallHyperLinkNavigator(Session session)
        {
            return HyperLinkNavigator(session["UNINSTALLURL"], session);
        }

        static ActionResult HyperLinkNavigator(string strUrl, Session session)
        {
            try
            {
                C2Common.HyperlinkNavigator.Open(strUrl);
                return ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log(ex.Message);
                // Returns NotExecuted rather than Failure when opening the URL throws.
                return ActionResult.NotExecuted;
            }
        }
    }
}
