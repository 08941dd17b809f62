// Stand-in for BricsCAD's .NET API (Bricscad.EditorInput): not BricsCAD, only what the plug-in calls.
// Its prompts are answered from typed lines: a keyword or its capital-letter shortcut, handles (a selection
// takes several, separated by spaces or commas), a point as x,y,z, a number, an angle in degrees; an empty
// line is Enter; "*Cancel*", or the end of the input, is Esc.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace Bricscad.EditorInput
{
    public enum PromptStatus { OK, None, Cancel, Error, Keyword }

    public class PromptResult
    {
        public PromptStatus Status { get; internal set; }
        public string StringResult { get; internal set; }
    } // end PromptResult

    public class PromptEntityResult : PromptResult
    {
        public ObjectId ObjectId { get; internal set; }
    } // end PromptEntityResult

    public class PromptDoubleResult : PromptResult
    {
        public double Value { get; internal set; }
    } // end PromptDoubleResult

    public class PromptPointResult : PromptResult
    {
        public Point3d Value { get; internal set; }
    } // end PromptPointResult

    public class PromptSelectionResult : PromptResult
    {
        public SelectionSet Value { get; internal set; }
    } // end PromptSelectionResult

    public class KeywordCollection
    {
        private readonly List<string> acKeywords = new List<string>();

        public string Default { get; set; }

        public void Add(string globalName) { acKeywords.Add(globalName); }

        // a keyword typed whole or as its shortcut (the part before its first lower-case letter), in any case
        internal string Match(string typed) => acKeywords.Find(k =>
            typed.Equals(k, StringComparison.OrdinalIgnoreCase)
            || typed.Equals(new string(k.TakeWhile(c => !char.IsLower(c)).ToArray()), StringComparison.OrdinalIgnoreCase));

        internal string Display() =>
            (acKeywords.Count == 0 ? "" : " [" + string.Join("/", acKeywords) + "]") + (Default == null ? "" : " <" + Default + ">");
    } // end KeywordCollection

    public class PromptOptions
    {
        public PromptOptions(string message) { Message = message; }

        public string Message { get; set; }
        public bool AllowNone { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
    } // end PromptOptions

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
    } // end PromptKeywordOptions

    public class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }

        public bool AllowZero { get; set; } = true;
    } // end PromptDoubleOptions

    public class PromptEntityOptions : PromptOptions
    {
        private readonly List<(Type, bool)> acAllowed = new List<(Type, bool)>();

        public PromptEntityOptions(string message) : base(message) { }

        internal string RejectMessage { get; private set; }

        public void SetRejectMessage(string message) { RejectMessage = message; }

        /// <summary>
        /// Unlike BricsCAD, which throws unless SetRejectMessage has been called before
        /// AddAllowedClass, this stub accepts allowed classes in any order. An entity that is then
        /// rejected writes the reject message, or writes nothing when no message was set.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) { acAllowed.Add((type, exactMatch)); }

        internal bool Allows(Type type) => acAllowed.Count == 0
            || acAllowed.Exists(a => a.Item2 ? a.Item1 == type : a.Item1.IsAssignableFrom(type));
    } // end PromptEntityOptions

    public class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "\nSelect entities";
        public bool AllowDuplicates { get; set; }
        /// <summary>
        /// GetSelection never reads these two options in this stub, so it does not reject objects
        /// from other spaces or on locked layers the way BricsCAD does.
        /// </summary>
        public bool RejectObjectsFromNonCurrentSpace { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
    } // end PromptSelectionOptions

    // keeps the entities whose DXF name is one of its DxfCode.Start values; "<OR" and "OR>" only group them
    public class SelectionFilter
    {
        private readonly TypedValue[] acValues;

        public SelectionFilter(TypedValue[] value) { acValues = value; }

        /// <summary>
        /// This stub ignores every group code other than DxfCode.Start and keeps an entity when any
        /// Start value matches. BricsCAD also filters on the other codes, and there every condition
        /// outside an OR group must hold.
        /// </summary>
        internal bool Keeps(Entity entity) => acValues.Any(v =>
            v.TypeCode == (int)DxfCode.Start && entity.DxfName.Equals((string)v.Value, StringComparison.OrdinalIgnoreCase));
    } // end SelectionFilter

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id) { ObjectId = id; }

        public ObjectId ObjectId { get; }
    } // end SelectedObject

    public class SelectionSet : IEnumerable<SelectedObject>
    {
        private readonly ObjectId[] acIds;

        internal SelectionSet(ObjectId[] ids) { acIds = ids; }

        public int Count => acIds.Length;

        public ObjectId[] GetObjectIds() => (ObjectId[])acIds.Clone();

        public IEnumerator<SelectedObject> GetEnumerator() => acIds.Select(id => new SelectedObject(id)).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    } // end SelectionSet

    public class Editor
    {
        private readonly Document acDoc;
        private readonly TextReader acInput;
        private readonly TextWriter acOutput;

        internal Editor(Document document, TextReader input, TextWriter output)
        {
            acDoc = document;
            acInput = input;
            acOutput = output;
        }

        public void WriteMessage(string message, params object[] parameter)
        {
            acOutput.Write(parameter.Length == 0 ? message : string.Format(CultureInfo.InvariantCulture, message, parameter));
        }

        internal string ReadLine() => acInput.ReadLine();

        public PromptResult GetKeywords(PromptKeywordOptions options) => Ask(options, typed =>
        {
            string acKeyword = options.Keywords.Match(typed);
            if (acKeyword != null) return new PromptResult { Status = PromptStatus.OK, StringResult = acKeyword };
            acOutput.Write("\nInvalid option keyword.");
            return null;
        });

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));

        public PromptDoubleResult GetDouble(PromptDoubleOptions options) => Ask(options, typed =>
        {
            string acKeyword = options.Keywords.Match(typed);
            if (double.TryParse(typed, NumberStyles.Float, CultureInfo.InvariantCulture, out double acValue))
            {
                if (acValue != 0 || options.AllowZero) return new PromptDoubleResult { Status = PromptStatus.OK, Value = acValue };
                acOutput.Write("\nValue must be nonzero.");
            }
            else if (acKeyword != null) return new PromptDoubleResult { Status = PromptStatus.Keyword, StringResult = acKeyword };
            else acOutput.Write("\nRequires a number or an option keyword.");
            return null;
        });

        // typed in degrees, returned in radians
        public PromptDoubleResult GetAngle(string message)
        {
            PromptDoubleResult acRes = GetDouble(message);
            acRes.Value *= Math.PI / 180;
            return acRes;
        }

        public PromptPointResult GetPoint(string message) => Ask(new PromptOptions(message), typed =>
        {
            var acXyz = typed.Split(',').Select(t => double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : double.NaN).ToList();
            if ((acXyz.Count == 2 || acXyz.Count == 3) && !acXyz.Contains(double.NaN))
                return new PromptPointResult { Status = PromptStatus.OK, Value = new Point3d(acXyz[0], acXyz[1], acXyz.Count == 3 ? acXyz[2] : 0) };
            acOutput.Write("\nInvalid point.");
            return null;
        });

        public PromptEntityResult GetEntity(PromptEntityOptions options) => Ask(options, typed =>
        {
            Entity acEnt = Find(typed);
            if (acEnt == null) acOutput.Write("\nNo entity has that handle.");
            else if (!options.Allows(acEnt.GetType())) acOutput.Write(options.RejectMessage);
            else return new PromptEntityResult { Status = PromptStatus.OK, ObjectId = acEnt.ObjectId };
            return null;
        });

        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);

        // Enter ends the selection with nothing selected
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter) =>
            Ask(Prompt(options.MessageForAdding), () => new PromptSelectionResult { Status = PromptStatus.Error }, typed =>
            {
                var acIds = typed.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(Find)
                    .Where(e => e != null && (filter == null || filter.Keeps(e))).Select(e => e.ObjectId);
                ObjectId[] acSelected = (options.AllowDuplicates ? acIds : acIds.Distinct()).ToArray();
                if (acSelected.Length > 0) return new PromptSelectionResult { Status = PromptStatus.OK, Value = new SelectionSet(acSelected) };
                acOutput.Write("\n0 found");
                return null;
            });

        // the entity of model space, not erased, with that handle
        private Entity Find(string handle) =>
            acDoc.Database.ModelSpace.acEntities.Find(e => !e.IsErased && e.Handle.Equals(handle, StringComparison.OrdinalIgnoreCase));

        private static string Prompt(string message) => message.TrimEnd() + (message.TrimEnd().EndsWith(":") ? " " : ": ");

        // Enter gives the default keyword where one is set, else None where allowed, else the prompt again
        private T Ask<T>(PromptOptions options, Func<string, T> answer) where T : PromptResult, new() =>
            Ask(Prompt(options.Message.TrimEnd() + options.Keywords.Display()), () =>
                options.Keywords.Default != null ? new T { Status = PromptStatus.OK, StringResult = options.Keywords.Default }
                : options.AllowNone ? new T { Status = PromptStatus.None } : null, answer);

        // writes the prompt until an answer is given; an answer of null asks again
        private T Ask<T>(string prompt, Func<T> enter, Func<string, T> answer) where T : PromptResult, new()
        {
            while (true)
            {
                acOutput.Write(prompt);
                string acLine = acInput.ReadLine()?.Trim();
                if (acLine == null || acLine.Equals("*Cancel*", StringComparison.OrdinalIgnoreCase)) return new T { Status = PromptStatus.Cancel };
                T acResult = acLine == "" ? enter() : answer(acLine);
                if (acResult != null) return acResult;
            }
        }
    } // end Editor
} // end namespace
