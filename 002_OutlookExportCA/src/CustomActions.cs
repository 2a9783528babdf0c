/*
 * Opens the URL in the installer's HELPURL property as a Windows Installer custom action, logging
 * any exception and returning NotExecuted instead of throwing.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;

namespace OutlookExportCA
{
    // ReSharper disable once ClassNeverInstantiated.Global
    // ReSharper disable once UnusedMember.Global
    public class CustomActions
    {
        
        [CustomAction]
        // ReSharper disable once UnusedMember.Global : wykorzystywane przez windows installer
        public static ActionResult HelplHyperLinkNavigator(Session session)
        {
            // HELPURL is read when the action runs, so its current session value is used.
            return HyperLinkNavigator(session["HELPURL"], session);
        }


        private static ActionResult HyperLinkNavigator(string strUrl, Session session)
        {
            ActionResult actRes;
            try
            {
                C2Common.HyperlinkNavigator.Open(strUrl);
                actRes = ActionResult.Success;
            }
            catch (Exception ex)
            {
                session.Log(ex.Message);
                // Returns NotExecuted rather than Failure, so a link that cannot open is not
                // reported as a failed action.
                actRes = ActionResult.NotExecuted;
            }
            return actRes;
        }
    }
}
