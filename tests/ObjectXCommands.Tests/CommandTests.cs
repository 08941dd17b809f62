/*
 * Runs the plug-in's commands end to end: builds a fixed drawing, types command names and prompt
 * answers into the command line as text, and checks the listing lines of the entities added. Added
 * puts the seven starting entities in one committed transaction, runs the plug-in assembly on a
 * reader of the typed text, and keeps only the listing printed after the last command. Expected
 * lines give handle, DXF name, colour and what each entity was made from. The seven starting
 * entities take handles 1 to 7, so added ones count up in hexadecimal from 8. Each run also checks
 * that no transaction is left open.
 */
using System.IO;
using System.Linq;

using Bricscad.ApplicationServices;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Xunit;

namespace ObjectXCommands.Tests
{
    // Each command typed into the stand-in's command line, as a user would, with the entities it adds.
    public class CommandTests
    {
        /// <summary>
        /// The options an extrusion is listed with when none were set.
        /// </summary>
        private const string NoSweepOptions = "Align=NoAlignment Bank=False BasePoint=(0,0,0) ScaleFactor=1 TwistAngle=0 DraftAngle=0 StartDraftDist=0 EndDraftDist=0";
        /// <summary>
        /// The plane through the typed points (0,0,5), (1,0,5) and (0,1,5): the cross product of
        /// (1,0,0) and (0,1,0) is (0,0,1), already of unit length.
        /// </summary>
        private const string SlicePlane = "plane (0,0,5) normal (0,0,1)";

        // the copy, in a made-from record, of a solid extruded 10 up from circle n
        private static string ExtrudedSolid(int n) => "(3DSOLID CreateExtrudedSolid " + n + " direction (0,0,10) " + NoSweepOptions + ")";

        // circles 1-3, lines 4 and 5, a planar 3D face 6 and a non-planar one 7, in colour 7; current colour 3.
        // Types the lines, and gives the entities added to that drawing, as listed after the last command.
        private static string[] Added(string typed, out string output)
        {
            var acCurDb = new Database();
            // Not in a using block, so it is disposed explicitly once committed; the count of
            // active transactions is then zero before the commands run.
            Transaction acTrans = acCurDb.TransactionManager.StartTransaction();
            var acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);
            Entity[] acEnts =
            {
                new Circle(new Point3d(0, 0, 0), new Vector3d(0, 0, 1), 5),
                new Circle(new Point3d(0, 0, 10), new Vector3d(0, 0, 1), 3),
                new Circle(new Point3d(0, 0, 20), new Vector3d(0, 0, 1), 4),
                new Line(new Point3d(0, 0, 0), new Point3d(0, 0, 20)),
                new Line(new Point3d(5, 0, 0), new Point3d(4, 0, 20)),
                new Face(new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(0, 10, 0), true, true, true, true),
                new Face(new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 5), new Point3d(0, 10, 0), true, true, true, true),
            };
            foreach (Entity acEnt in acEnts)
            {
                acEnt.ColorIndex = 7;
                acBlkTblRec.AppendEntity(acEnt);
                // Without this, Commit throws, because every entity appended during the
                // transaction must also be added to it.
                acTrans.AddNewlyCreatedDBObject(acEnt, true);
            }
            acTrans.Commit();
            acTrans.Dispose();
            acCurDb.Cecolor = new Color(3);
            var acWriter = new StringWriter();
            // The reader gives null after the last typed line, and Run returns on that.
            CommandLine.Run(new Document(acCurDb, new StringReader(typed), acWriter), typeof(SweepX_LoftX.SweepXLoftX).Assembly);
            output = acWriter.ToString();
            Assert.Equal(0, acCurDb.TransactionManager.NumberOfActiveTransactions); // each command ends its transaction
            // The last piece is the final prompt, where input ended, so the one before holds the
            // listing after the last command. Lines with " colour " are entities in append order,
            // and skipping seven drops the starting ones; this holds only while none of those is
            // erased.
            string[] acCommands = output.Split("\nCommand: ");
            return acCommands[acCommands.Length - 2].Split('\n').Where(l => l.Contains(" colour ")).Skip(acEnts.Length).ToArray();
        }

        private static string[] Added(string typed) => Added(typed, out _);

        [Fact]
        public void LoftxLoftsASolidWithASettingAndPathAndASurfaceWithGuides()
        {
            // The second command is typed in lower case, which works because Run looks names up
            // ignoring case, and its sections are given with spaces rather than commas.
            Assert.Equal(new[]
            {
                "8 3DSOLID colour 3 CreateLoftedSolid sections 1,2,3 guides - path 4 Ruled=True Closed=False NormalOption=NoNormal",
                "9 LOFTEDSURFACE colour 3 CreateLoftedSurface sections 1,2,3 guides 4,5 path - Ruled=False Closed=False NormalOption=FirstNormal",
            }, Added("LOFTX\n\n1,2,3\ns\nr\n\np\n4\n\nloftx\nsu\n1 2 3\nS\nn2st\n\ng\n4,5\n\n"));
        }

        [Fact]
        public void SweepxSweepsASurfaceWithOptions()
        {
            // The twist of 45 is typed in degrees and listed in radians: 45 × π / 180 = 0.785398
            // at six places.
            Assert.Equal(new[]
            {
                "8 SWEPTSURFACE colour 3 CreateSweptSurface 1 path 4 Align=TranslateSweepEntityToPath Bank=True BasePoint=(0,0,0) ScaleFactor=2"
                + " TwistAngle=0.785398 DraftAngle=0 StartDraftDist=0 EndDraftDist=0",
            }, Added("SWEEPX\nsu\n1\n4\na\nte2p\n\ns\n2\nt\n45\nban\ny\n\n"));
        }

        [Fact]
        public void ExtrudexExtrudesASurfaceByATaperedHeightAndASolidAlongAPath()
        {
            // The taper of 5 is listed in radians: 5 × π / 180 = 0.087266. Handle 9 is skipped
            // because it went to an entity that is not in the final listing, and the handle
            // counter never goes back.
            Assert.Equal(new[]
            {
                "8 EXTRUDEDSURFACE colour 3 CreateExtrudedSurface 1 direction (0,0,10) " + NoSweepOptions + " taper 0.087266",
                "A 3DSOLID colour 3 ExtrudeAlongPath (REGION CreateFromCurves 2) path 5 taper 0",
            }, Added("EXTRUDEX\n\n1\nt\n5\n10\nEXTRUDEX\nso\n2\np\n5\n"));
        }

        [Fact]
        public void PlanesurfacexMakesOneSurfaceOfAPlanarFaceAndTwoOfANonPlanarOne()
        {
            // The non-planar face 7 becomes two triangles, each repeating its last corner. Handles
            // 9 and A went to entities that are not in the final listing.
            Assert.Equal(new[]
            {
                "8 PLANESURFACE colour 3 CreateFrom 6",
                "B PLANESURFACE colour 3 CreateFrom (3DFACE (0,0,0) (10,0,0) (10,10,5) (10,10,5))",
                "C PLANESURFACE colour 3 CreateFrom (3DFACE (10,10,5) (0,10,0) (0,0,0) (0,0,0))",
            }, Added("PLANESURFACEX\n6,7\n"));
        }

        [Fact]
        public void SlicexSlicesASolidByThreePoints()
        {
            // Circle 1 at z=0 is extruded 10 up, so the plane at z=5 cuts the solid into two
            // halves. The empty line after 8 ends the selection.
            string acSolid = ExtrudedSolid(1);
            Assert.Equal(new[]
            {
                "8 3DSOLID colour 3 Slice " + acSolid + " by " + SlicePlane + " positive half",
                "9 3DSOLID colour 3 Slice " + acSolid + " by " + SlicePlane + " negative half",
            }, Added("EXTRUDEX\nso\n1\n10\nSLICEX\n8\n\n0,0,5\n1,0,5\n0,1,5\n"));
        }

        [Fact]
        public void SectionxSectionsASolidAndASurface()
        {
            // Skip(2) drops the two extrusions, 8 and 9, and leaves the section results.
            Assert.Equal(new[]
            {
                "A REGION colour 3 GetSection 8 by " + SlicePlane,
                "B CURVE colour 3 CreateSectionObjects 9 by " + SlicePlane,
            }, Added("EXTRUDEX\nso\n1\n10\nEXTRUDEX\n\n2\n10\nSECTIONX\n8 9\n0,0,5\n1,0,5\n0,1,5\n").Skip(2));
        }

        [Fact]
        public void ThickenxThickensASurfaceOnBothSides()
        {
            // The surface extruded from circle 1 is handle 8.
            Assert.Equal("9 3DSOLID colour 3 Thicken 8 thickness 2 both sides", Added("EXTRUDEX\n\n1\n10\nTHICKENX\n8\n2\nb\n").Last());
        }

        [Fact]
        public void InterferexIntersectsTheSelectionWithASurface()
        {
            // The planar surface from face 6 is handle 9 and is listed before the selected surface
            // 8.
            Assert.Equal("A SURFACE colour 3 BooleanIntersect 9 8", Added("EXTRUDEX\n\n1\n10\nPLANESURFACEX\n6\nINTERFEREX\n8\n9\n").Last());
        }

        [Fact]
        public void EdgexGivesTheCurvesASurfaceWasMadeFrom()
        {
            Assert.Equal(new[]
            {
                "9 CIRCLE colour 3 centre (0,0,0) normal (0,0,1) radius 5",
                "A CIRCLE colour 3 centre (0,0,10) normal (0,0,1) radius 3",
                "B CIRCLE colour 3 centre (0,0,20) normal (0,0,1) radius 4",
            }, Added("LOFTX\nsu\n1,2,3\n\nEDGEX\n8\n").Skip(1));
        }

        [Fact]
        public void SubtractxSubtractsTheSelectionFromASurface()
        {
            // 9 is picked first and is the one subtracted from, as the listing shows.
            Assert.Equal("A SURFACE colour 3 BooleanSubtract 9 8", Added("EXTRUDEX\n\n1\n10\nPLANESURFACEX\n6\nSUBTRACTX\n9\n8\n").Last());
        }

        [Fact]
        public void UnionxUnitesSurfacesIntoANewOneAndSolidsIntoTheFirst()
        {
            // Surfaces give a new entity, B, with the union built from left to right. Solids are
            // united into the first, and the others stay listed as empty rather than erased.
            Assert.Equal("B SURFACE colour 3 BooleanUnion (SURFACE BooleanUnion 8 9) A",
                Added("EXTRUDEX\n\n1\n10\nEXTRUDEX\n\n2\n10\nPLANESURFACEX\n6\nUNIONX\n\n8,9,A\n").Last());
            Assert.Equal(new[]
            {
                "8 3DSOLID colour 3 BooleanOperation BoolUnite (3DSOLID BooleanOperation BoolUnite " + ExtrudedSolid(1) + " " + ExtrudedSolid(2) + ") " + ExtrudedSolid(3),
                "9 3DSOLID colour 3 empty",
                "A 3DSOLID colour 3 empty",
            }, Added("EXTRUDEX\nso\n1\n10\nEXTRUDEX\nso\n2\n10\nEXTRUDEX\nso\n3\n10\nUNIONX\nso\n8 9 A\n"));
        }

        // the error paths that the commands rest on

        [Fact]
        public void EscAtTheFirstSelectionAndLoftxWithOneCrossSectionAddNothingAndEndTheTransaction()
        {
            // Each of these adds nothing, and Added still requires that the transaction ended.
            Assert.Empty(Added("LOFTX\n\n*Cancel*\n"));
            Assert.Empty(Added("UNIONX\n\n*Cancel*\n"));
            Assert.Empty(Added("LOFTX\n\n1\n\n"));
        }

        [Fact]
        public void AnEntityOfAClassNotAllowedIsRejectedAndAskedForAgain()
        {
            // Circle 1 is refused at the first prompt, and the same prompt is asked again before 9
            // and 8 are taken.
            Assert.Equal("A SURFACE colour 3 BooleanSubtract 9 8", Added("EXTRUDEX\n\n1\n10\nPLANESURFACEX\n6\nSUBTRACTX\n1\n9\n8\n", out string output).Last());
            Assert.Contains("Select the surface to subtract from : \nEntity must be a 3D surface.\nSelect the surface to subtract from : ", output);
        }

        [Fact]
        public void ExtrudexRefusesAZeroHeight()
        {
            // 0 is refused and 10 accepted, and Single checks that only one entity was added.
            Assert.Equal("8 EXTRUDEDSURFACE colour 3 CreateExtrudedSurface 1 direction (0,0,10) " + NoSweepOptions, Added("EXTRUDEX\n\n1\n0\n10\n", out string output).Single());
            Assert.Contains("\nValue must be nonzero.", output);
        }
    }
}
