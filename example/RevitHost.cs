// Example, the stand-in for Revit's part when a button of the add-in is pressed: it opens a model of the
// Revit stand-in, runs the button's command from DrateNor.dll and prints the model the command left.
// Usage: RevitHost <model file> <command class> [<availability class>]
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    internal static class Program
    {
        private static volatile bool closeWindows;

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: RevitHost <model file> <command class> [<availability class>]");
                return 2;
            }

            var uiApp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            uiApp.OpenAndActivateDocument(args[0]);

            // As Revit does from a button's PushButtonData: the add-in's classes by their full names.
            Assembly addIn = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DrateNor.dll"));
            if (args.Length > 2 && !((IExternalCommandAvailability)addIn.CreateInstance(args[2])).IsCommandAvailable(uiApp, new CategorySet()))
            {
                Console.WriteLine("The button is off: " + args[2] + " does not allow " + args[1] + " here.");
                return 1;
            }

            var command = (IExternalCommand)addIn.CreateInstance(args[1]);
            string message = string.Empty;
            Result result = command.Execute(new ExternalCommandData(uiApp), ref message, new ElementSet());
            Console.WriteLine("Result: " + result + (string.IsNullOrEmpty(message) ? string.Empty : " (" + message + ")"));

            // Revit keeps Windows Forms' messages going while the add-in's windows are open. Under Xvfb
            // no one can click them, so Enter here (or the end of the input) closes them.
            if (Application.OpenForms.Count > 0)
            {
                Console.WriteLine("The add-in's window is open: press its Close button, or Enter here.");
                new Thread(() => { Console.In.ReadLine(); closeWindows = true; }) { IsBackground = true }.Start();
            }
            while (Application.OpenForms.Count > 0)
            {
                if (closeWindows)
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        form.Close();
                Application.DoEvents();
                Thread.Sleep(20);
            }

            ModelText.Write(uiApp.ActiveUIDocument.Document, Console.Out);
            return 0;
        }
    }
}
