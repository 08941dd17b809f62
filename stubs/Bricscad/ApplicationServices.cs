// Stand-in for BricsCAD's .NET API (Bricscad.ApplicationServices) and its command line: not BricsCAD.
// The command line finds the [CommandMethod] methods of a loaded assembly and runs each command typed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Bricscad.EditorInput;
using Teigha.DatabaseServices;
using Teigha.Runtime;

namespace Bricscad.ApplicationServices
{
    public class Document
    {
        internal readonly Dictionary<Type, object> acCommandObjects = new Dictionary<Type, object>();

        /// <summary>
        /// BricsCAD gives plug-ins no public Document constructor and opens drawings itself; this
        /// stub builds one over the given input and output.
        /// </summary>
        public Document(Database database, TextReader input, TextWriter output)
        {
            Database = database;
            Editor = new Editor(this, input, output);
        }

        public Database Database { get; }
        public Editor Editor { get; }
    } // end Document

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; internal set; }
    } // end DocumentCollection

    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    } // end Application

    public static class CommandLine
    {
        // one line for each entity not erased: handle, DXF name, colour, and what it was made from or its geometry
        public static void ListModelSpace(Document document)
        {
            foreach (Entity acEnt in document.Database.ModelSpace.acEntities)
            {
                if (!acEnt.IsErased)
                    document.Editor.WriteMessage("\n{0} {1} colour {2} {3}", acEnt.Handle, acEnt.DxfName, acEnt.ColorIndex, acEnt.Describe());
            }
        }

        // runs each command typed, by its name in any case, until the input ends; lists model space after each
        public static void Run(Document document, Assembly plugin)
        {
            Application.DocumentManager.MdiActiveDocument = document;
            Editor acDocEd = document.Editor;
            var acCommands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (Type acType in plugin.GetTypes())
            {
                foreach (MethodInfo acMethod in acType.GetMethods())
                {
                    CommandMethodAttribute acAttr = acMethod.GetCustomAttribute<CommandMethodAttribute>();
                    if (acAttr != null) acCommands[acAttr.GlobalName] = acMethod;
                }
            }
            while (true)
            {
                acDocEd.WriteMessage("\nCommand: ");
                string acName = acDocEd.ReadLine()?.Trim();
                if (acName == null) return;
                if (acName == "") continue;
                if (!acCommands.TryGetValue(acName, out MethodInfo acCommand))
                {
                    acDocEd.WriteMessage("\nUnknown command \"{0}\".", acName);
                    continue;
                }
                try
                {
                    // an instance command runs on one instance of its class for the document
                    object acTarget = null;
                    if (!acCommand.IsStatic && !document.acCommandObjects.TryGetValue(acCommand.DeclaringType, out acTarget))
                        document.acCommandObjects[acCommand.DeclaringType] = acTarget = Activator.CreateInstance(acCommand.DeclaringType);
                    acCommand.Invoke(acTarget, null);
                }
                catch (TargetInvocationException acEx)
                {
                    acDocEd.WriteMessage("\n{0}: {1}", acEx.InnerException.GetType().Name, acEx.InnerException.Message);
                }
                ListModelSpace(document);
            }
        } // end Run
    } // end CommandLine
} // end namespace
