// Stand-in for BricsCAD's .NET API (Teigha.Runtime, Teigha.Colors): not BricsCAD, only what the plug-in calls.
using System;
using System.Collections.Concurrent;

using Teigha.DatabaseServices;

namespace Teigha.Runtime
{
    [Flags]
    public enum CommandFlags { Modal = 0, UsePickSet = 1 }

    // marks a method as a command that the command line runs by its name
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    } // end CommandMethodAttribute

    // the class of an object: one instance for each type
    public class RXClass
    {
        internal RXClass(string dxfName) { DxfName = dxfName; }

        public string DxfName { get; }
    } // end RXClass

    public class RXObject
    {
        private static readonly ConcurrentDictionary<Type, RXClass> acClasses = new ConcurrentDictionary<Type, RXClass>();

        // the DXF name is the type's name in capitals, but for the two that DXF names otherwise
        public static RXClass GetClass(Type type) => acClasses.GetOrAdd(type, t => new RXClass(
            t == typeof(Solid3d) ? "3DSOLID" : t == typeof(Face) ? "3DFACE" : t.Name.ToUpperInvariant()));
    } // end RXObject
} // end namespace

namespace Teigha.Colors
{
    public class Color
    {
        public Color(short colorIndex) { ColorIndex = colorIndex; }

        public short ColorIndex { get; }
    } // end Color
} // end namespace
