using System;
using System.Reflection;
using Microsoft.Deployment.WindowsInstaller;

namespace CustomActionRunner
{
    /// <summary>
    /// Does Windows Installer's part for one custom action: loads the custom-action DLL, creates
    /// the Session from a handle and calls the [CustomAction] method with that name.
    /// Usage: CustomActionRunner.exe &lt;custom action dll&gt; &lt;action name&gt;
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: CustomActionRunner.exe <custom action dll> <action name>");
                return 2;
            }

            foreach (Type type in Assembly.LoadFrom(args[0]).GetTypes())
            {
                MethodInfo method = type.GetMethod(args[1], BindingFlags.Public | BindingFlags.Static);
                if (method != null && method.IsDefined(typeof(CustomActionAttribute), false))
                {
                    Session session = Session.FromHandle(new IntPtr(1), false);
                    ActionResult result = (ActionResult)method.Invoke(null, new object[] { session });
                    Console.WriteLine(result);
                    return 0;
                }
            }

            Console.Error.WriteLine("No [CustomAction] method named " + args[1]);
            return 1;
        }
    }
}
