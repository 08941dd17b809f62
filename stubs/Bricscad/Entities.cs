// Stand-in for BricsCAD's .NET API (Teigha.DatabaseServices: entities and modelling): not BricsCAD, and no
// geometry kernel. Each call that makes or changes a solid, surface or region records on its result what it
// was made from: the call, the entities given and the values of the options; the drawing's listing shows it.
using System;
using System.Collections.Generic;
using System.Linq;

using Teigha.Colors;
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    public class Entity : DBObject
    {
        internal object[] acMadeFrom; // the call and what it was given; null: empty, or drawn as it is

        public Color Color { get; set; } = new Color(256);

        public int ColorIndex
        {
            get => Color.ColorIndex;
            set => Color = new Color((short)value);
        }

        public virtual bool IsPlanar => false;

        public virtual Plane GetPlane() => throw new InvalidOperationException("The entity is not planar.");

        public void SetDatabaseDefaults(Database database) { Color = database.Cecolor; }

        // a copy of each entity that this one was made from
        public void Explode(DBObjectCollection entitySet)
        {
            // Exploding a solid in BricsCAD yields its faces as regions or bodies. This stub
            // instead gives back copies of the entities recorded as its sources, and nothing for
            // an entity that records none.
            if (acMadeFrom == null) return;
            foreach (object acPart in acMadeFrom)
            {
                var acEnts = acPart as IEnumerable<Entity> ?? (acPart is Entity acEnt ? new[] { acEnt } : new Entity[0]);
                foreach (Entity acSource in acEnts) entitySet.Add(acSource.Copy());
            }
        }

        internal bool IsEmpty => acMadeFrom == null;

        internal static T New<T>(params object[] madeFrom) where T : Entity, new() => new T { acMadeFrom = madeFrom };

        internal void MadeFrom(params object[] madeFrom) { acMadeFrom = madeFrom; }

        internal Entity Copy()
        {
            var acCopy = (Entity)MemberwiseClone();
            acCopy.ObjectId = default;
            acCopy.Handle = null;
            acCopy.Database = null;
            acCopy.IsErased = false;
            return acCopy;
        }

        // what the listing shows after the handle, DXF name and colour
        internal virtual string Describe() => acMadeFrom == null ? "empty" : string.Join(" ", acMadeFrom.Select(Text));

        // an entity of the drawing by its handle; any other, in brackets, by what it is
        private static string Text(object part)
        {
            switch (part)
            {
                case null:
                    return "-";
                case Entity acEnt:
                    return acEnt.Handle != null && !acEnt.IsErased ? acEnt.Handle : "(" + acEnt.DxfName + " " + acEnt.Describe() + ")";
                case IEnumerable<Entity> acEnts:
                    return acEnts.Any() ? string.Join(",", acEnts.Select(Text)) : "-";
                case double acValue:
                    return Tolerance.Text(acValue);
                default:
                    return part.ToString();
            }
        }

        internal static object[] Lofted(string call, Entity[] crossSections, Entity[] guideCurves, Entity pathCurve, LoftOptions options)
        {
            if (crossSections == null || crossSections.Length < 2) throw new ArgumentException("A loft needs two cross sections or more.");
            return new object[] { call, "sections", crossSections, "guides", guideCurves, "path", pathCurve, options };
        }
    } // end Entity

    public class Curve : Entity
    {
        internal virtual bool Closed => false;
    } // end Curve

    public class Line : Curve
    {
        private readonly Point3d acStart, acEnd;

        public Line(Point3d pointer1, Point3d pointer2)
        {
            acStart = pointer1;
            acEnd = pointer2;
        }

        internal override string Describe() => acStart + " " + acEnd;
    } // end Line

    public class Circle : Curve
    {
        private readonly Point3d acCenter;
        private readonly Vector3d acNormal;
        private readonly double acRadius;

        public Circle(Point3d center, Vector3d normal, double radius)
        {
            acCenter = center;
            acNormal = normal;
            acRadius = radius;
        }

        internal override bool Closed => true;
        public override bool IsPlanar => true;
        public override Plane GetPlane() => new Plane(acCenter, acNormal);
        internal override string Describe() => "centre " + acCenter + " normal " + acNormal + " radius " + Tolerance.Text(acRadius);
    } // end Circle

    public class Face : Entity
    {
        private readonly Point3d[] acVertices;

        public Face(Point3d pointer1, Point3d pointer2, Point3d pointer3, bool edge1Visibility, bool edge2Visibility, bool edge3Visibility, bool edge4Visibility)
            : this(pointer1, pointer2, pointer3, pointer3, edge1Visibility, edge2Visibility, edge3Visibility, edge4Visibility) { }

        public Face(Point3d pointer1, Point3d pointer2, Point3d pointer3, Point3d pointer4, bool edge1Visibility, bool edge2Visibility, bool edge3Visibility, bool edge4Visibility)
        {
            acVertices = new[] { pointer1, pointer2, pointer3, pointer4 };
        }

        public Point3d GetVertexAt(int vertexIndex) => acVertices[vertexIndex];

        // planar: the fourth corner lies in the plane of the first three
        public override bool IsPlanar => new Plane(acVertices[0], acVertices[1], acVertices[2]).DistanceTo(acVertices[3]) <= Tolerance.Equal;
        public override Plane GetPlane() => IsPlanar ? new Plane(acVertices[0], acVertices[1], acVertices[2]) : base.GetPlane();
        internal override string Describe() => string.Join(" ", acVertices);
    } // end Face

    public class Region : Entity
    {
        private Plane acPlane;

        public override bool IsPlanar => true;
        public override Plane GetPlane() => acPlane;

        // one region for each closed curve given
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            var acRegions = new DBObjectCollection();
            // This stub skips each open curve on its own. BricsCAD also joins connected open
            // segments into closed loops and makes a region from each loop.
            foreach (Curve acCurve in curveSegments.OfType<Curve>().Where(c => c.Closed))
            {
                Region acRegion = New<Region>("CreateFromCurves", acCurve);
                acRegion.acPlane = acCurve.GetPlane();
                acRegions.Add(acRegion);
            }
            return acRegions;
        }

        internal static Region Section(Entity sectioned, Plane plane)
        {
            Region acRegion = New<Region>("GetSection", sectioned, "by", plane);
            acRegion.acPlane = plane;
            return acRegion;
        }
    } // end Region

    public enum BooleanOperationType { BoolUnite, BoolIntersect, BoolSubtract }

    public class Solid3d : Entity
    {
        public void CreateLoftedSolid(Entity[] crossSectionCurves, Entity[] guideCurves, Entity pathCurve, LoftOptions loftOptions)
        {
            MadeFrom(Lofted("CreateLoftedSolid", crossSectionCurves, guideCurves, pathCurve, loftOptions));
        }

        public void CreateSweptSolid(Entity sweepEntity, Entity pathEntity, SweepOptions sweepOptions)
        {
            MadeFrom("CreateSweptSolid", sweepEntity, "path", pathEntity, sweepOptions);
        }

        public void CreateExtrudedSolid(Entity profile, Vector3d extrusionDirection, SweepOptions sweepOptions)
        {
            MadeFrom("CreateExtrudedSolid", profile, "direction", extrusionDirection, sweepOptions);
        }

        public void ExtrudeAlongPath(Region region, Curve path, double taperAngle)
        {
            MadeFrom("ExtrudeAlongPath", region, "path", path, "taper", taperAngle);
        }

        public Solid3d Slice(Plane plane, bool getNegHalfToo) => Sliced(plane, getNegHalfToo);

        public Solid3d Slice(Surface surface, bool getNegHalfToo) => Sliced(surface, getNegHalfToo);

        // this solid keeps one side; the other comes back as a new solid
        private Solid3d Sliced(object blade, bool getNegHalfToo)
        {
            Entity acWhole = Copy();
            MadeFrom("Slice", acWhole, "by", blade, "positive half");
            return getNegHalfToo ? New<Solid3d>("Slice", acWhole, "by", blade, "negative half") : null;
        }

        public Region GetSection(Plane plane) => Region.Section(this, plane);

        // this solid becomes the result; the other is left empty
        public void BooleanOperation(BooleanOperationType operation, Solid3d solid)
        {
            if (IsEmpty || solid.IsEmpty) throw new InvalidOperationException("eInvalidInput: a boolean operation on an empty solid.");
            MadeFrom("BooleanOperation", operation, Copy(), solid.Copy());
            solid.MadeFrom(null);
        }
    } // end Solid3d

    public class Body : Entity { }

    // the two halves of a sliced surface
    public class SliceResult
    {
        internal SliceResult(Surface newSurface, Surface negativeHalfSurface)
        {
            NewSurface = newSurface;
            NegativeHalfSurface = negativeHalfSurface;
        }

        public Surface NewSurface { get; }
        public Surface NegativeHalfSurface { get; }
    } // end SliceResult

    public class Surface : Entity
    {
        // a PLANESURFACE from a planar entity
        public static Surface CreateFrom(Entity fromEntity)
        {
            if (!fromEntity.IsPlanar) throw new ArgumentException("The entity is not planar.");
            return New<PlaneSurface>("CreateFrom", fromEntity);
        }

        public SliceResult SliceByPlane(Plane slicePlane) => Halves("SliceByPlane", slicePlane);

        public SliceResult SliceBySurface(Surface slicingSurface) => Halves("SliceBySurface", slicingSurface);

        private SliceResult Halves(string call, object blade) =>
            new SliceResult(New<Surface>(call, this, "by", blade, "positive half"), New<Surface>(call, this, "by", blade, "negative half"));

        /// <summary>
        /// BricsCAD returns every curve where the plane cuts the surface, which can be none or
        /// several. This stub always returns exactly one curve, which only records the call and its
        /// arguments.
        /// </summary>
        public Entity[] CreateSectionObjects(Plane sectionPlane) => new Entity[] { New<Curve>("CreateSectionObjects", this, "by", sectionPlane) };

        public Solid3d Thicken(double thickness, bool bBothSides) =>
            New<Solid3d>("Thicken", this, "thickness", thickness, bBothSides ? "both sides" : "one side");

        public Entity[] BooleanIntersect(Entity otherEntity) => new Entity[] { New<Surface>("BooleanIntersect", this, otherEntity) };

        public Surface BooleanSubtract(Entity otherEntity) => New<Surface>("BooleanSubtract", this, otherEntity);

        public Surface BooleanUnion(Surface otherSurface) => New<Surface>("BooleanUnion", this, otherSurface);
    } // end Surface

    public class PlaneSurface : Surface { }

    public class NurbSurface : Surface { }

    public class RevolvedSurface : Surface { }

    public class LoftedSurface : Surface
    {
        public void CreateLoftedSurface(Entity[] crossSectionCurves, Entity[] guideCurves, Entity pathCurve, LoftOptions loftOptions)
        {
            MadeFrom(Lofted("CreateLoftedSurface", crossSectionCurves, guideCurves, pathCurve, loftOptions));
        }
    } // end LoftedSurface

    public class SweptSurface : Surface
    {
        public void CreateSweptSurface(Entity sweepEntity, Entity pathEntity, SweepOptions sweepOptions)
        {
            MadeFrom("CreateSweptSurface", sweepEntity, "path", pathEntity, sweepOptions);
        }
    } // end SweptSurface

    public class ExtrudedSurface : Surface
    {
        public double TaperAngle { get; set; }

        public void CreateExtrudedSurface(Entity sweepEntity, Vector3d directionVector, SweepOptions sweepOptions)
        {
            MadeFrom("CreateExtrudedSurface", sweepEntity, "direction", directionVector, sweepOptions);
        }

        internal override string Describe() => base.Describe() + (TaperAngle == 0 ? "" : " taper " + Tolerance.Text(TaperAngle));
    } // end ExtrudedSurface

    public enum LoftOptionsNormalOption { NoNormal, FirstNormal, LastNormal, EndsNormal, AllNormal }

    // the options of a loft, as recorded on its result
    public class LoftOptions
    {
        private readonly string acText;

        internal LoftOptions(string text) { acText = text; }

        public override string ToString() => acText;
    } // end LoftOptions

    public class LoftOptionsBuilder
    {
        public LoftOptionsNormalOption NormalOption { get; set; }
        public bool Ruled { get; set; }
        public bool Closed { get; set; }

        public LoftOptions ToLoftOptions() => new LoftOptions("Ruled=" + Ruled + " Closed=" + Closed + " NormalOption=" + NormalOption);
    } // end LoftOptionsBuilder

    public enum SweepOptionsAlignOption { NoAlignment, AlignSweepEntityToPath, TranslateSweepEntityToPath, TranslatePathToSweepEntity }

    // the options of a sweep or extrusion, as recorded on its result
    public class SweepOptions
    {
        private readonly string acText;

        internal SweepOptions(string text) { acText = text; }

        public override string ToString() => acText;
    } // end SweepOptions

    public class SweepOptionsBuilder
    {
        public SweepOptionsAlignOption Align { get; set; }
        public bool Bank { get; set; }
        public Point3d BasePoint { get; set; }
        public double ScaleFactor { get; set; } = 1;
        public double TwistAngle { get; set; }
        public double DraftAngle { get; set; }
        public double StartDraftDist { get; set; }
        public double EndDraftDist { get; set; }

        public SweepOptions ToSweepOptions() => new SweepOptions("Align=" + Align + " Bank=" + Bank + " BasePoint=" + BasePoint
            + " ScaleFactor=" + Tolerance.Text(ScaleFactor) + " TwistAngle=" + Tolerance.Text(TwistAngle) + " DraftAngle=" + Tolerance.Text(DraftAngle)
            + " StartDraftDist=" + Tolerance.Text(StartDraftDist) + " EndDraftDist=" + Tolerance.Text(EndDraftDist));
    } // end SweepOptionsBuilder
} // end namespace
