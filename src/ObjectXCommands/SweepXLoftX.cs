/*
 * Registers BricsCAD commands that build or edit 3D solids and surfaces: lofting, sweeping,
 * extruding, converting closed entities to surfaces, slicing, sectioning, thickening,
 * intersecting, exploding into edges, subtracting and uniting. Each command is self-contained. It
 * looks up the active document, starts a transaction, asks for keywords and selections through the
 * editor, and opens the chosen entities through that transaction. It then creates result entities,
 * appends them to model space (or to the current space in EDGEX), gives them the current color and
 * commits. A Cancel or Error reply returns before Commit, so the transaction ends and the drawing
 * is left as it was. Every command except EDGEX wraps its geometry calls in a try with an empty
 * catch, so a geometry failure also leaves the drawing unchanged.
 */
using System;
using System.Collections.Generic;

using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;
using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
namespace SweepX_LoftX

{
    /// <summary>
    /// Declares no fields, so nothing carries over from one command to the next. Each method reads
    /// the document, database and editor afresh from the active document.
    /// </summary>
    public class SweepXLoftX
    {
        /// <summary>
        /// LOFTX first asks for solid or surface. It then takes the cross sections in selection
        /// order and runs an option menu that sets the mode (guides, path or sections only) and the
        /// LoftOptionsBuilder settings. Finally it creates one lofted Solid3d or LoftedSurface in
        /// model space.
        /// </summary>
        [CommandMethod("LOFTX")]
        public void CreateLoftedObjectX()
        {
            // The document the command was started in; its database receives the new entity and
            // its editor asks every prompt.
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();
            // Holds the cross sections in the order the selection returned them, and that order is
            // passed unchanged to the loft call.
            List<Entity> objList = new List<Entity>();
            // Collects guide curves. It is never cleared, so choosing Guides twice appends the
            // second selection after the first and lofts with both.
            List<Entity> lpList = new List<Entity>();
            // ask loft a Solid or a Surface
            PromptKeywordOptions PrOpSorSo = new PromptKeywordOptions("\nLoft a SOlid or a SUrface?");
            PrOpSorSo.AllowNone = false;
            PrOpSorSo.Keywords.Add("SOlid");
            PrOpSorSo.Keywords.Add("SUrface");
            PrOpSorSo.Keywords.Default = "SOlid";
            PromptResult pKResSorSo = acDocEd.GetKeywords(PrOpSorSo);
            // Only the exact keyword SOlid gives a solid. Any other StringResult, including one
            // from a cancelled prompt, falls through to the surface branch below.
            bool isSolid = pKResSorSo.StringResult == "SOlid";
            // ask to select merging curves / regions
            PromptSelectionOptions selCrvRegs = new PromptSelectionOptions(); // Select cross sections only !
            selCrvRegs.MessageForAdding = "\nSelect cross sections (Regions or Curves) in lofting order ";
            selCrvRegs.AllowDuplicates = false;
            PromptSelectionResult acSSPromptSecs = acDocEd.GetSelection(selCrvRegs);
            // Cancel and Error both end the command before anything is opened. The using
            // transaction then closes without Commit.
            if (acSSPromptSecs.Status == PromptStatus.Cancel) return;
            if (acSSPromptSecs.Status == PromptStatus.Error) return;
            SelectionSet acSSetSecs = acSSPromptSecs.Value;
            // The ids keep their selection order, and the foreach below copies them into objList
            // in that same order.
            ObjectId[] acSSObjsSecs = acSSetSecs.GetObjectIds();

            foreach (ObjectId acSSObj in acSSObjsSecs)
            {
                // Opened ForRead because the loft only reads the sections. A selected object that
                // is not an Entity becomes a null element in the list.
                var acEnt = acTrans.GetObject(acSSObj, OpenMode.ForRead) as Entity;
                objList.Add(acEnt);
            }
            // ask loft path / guides
            LoftOptionsBuilder optBuilder = new LoftOptionsBuilder();
            // Starts the builder with no normal constraint and smooth (not ruled) fitting. Closed
            // is left at the builder's own value unless Settings sets it.
            optBuilder.NormalOption = LoftOptionsNormalOption.NoNormal;
            optBuilder.Ruled = false;
            // Stays null unless the Path choice opens a Curve. It is only passed to the loft call
            // when isPath is true.
            Curve acLoftCurv = null;
            // Exactly one of these three flags is true at any time. Sections-only is the starting
            // mode, and each menu branch that succeeds sets all three, so the last mode chosen
            // wins.
            bool isGuides = false;
            bool isPath = false;
            bool isSecOnly = true;
            // options : guides path xsections settings
            bool repeatOptions = true;
            // Repeats the option menu until a reply matches none of the four keywords. That
            // includes pressing Enter, which AllowNone permits.
            while (repeatOptions == true)
            {
                // A fresh options object is built on each pass, so the keyword list is the same
                // every time the menu is shown.
                PromptKeywordOptions pKeoPath = new PromptKeywordOptions("")
                {
                    AllowNone = true,
                    Message = "\nEnter an Option ",
                };
                pKeoPath.Keywords.Add("Guides");
                pKeoPath.Keywords.Add("Path");
                pKeoPath.Keywords.Add("Cross sections only");
                pKeoPath.Keywords.Add("Settings");
                PromptResult pmtResPath = acDocEd.GetKeywords(pKeoPath);
                if (pmtResPath.StringResult == "Guides")
                {
                    PromptSelectionOptions selLpCrvs = new PromptSelectionOptions(); // list of selected Guids of any number of Guids from 0 (none) to any
                    selLpCrvs.MessageForAdding = "\nSelect any number of guide curves";
                    selLpCrvs.AllowDuplicates = false;
                    // Cancel or Error at the guide prompt ends the whole command. The sections
                    // already read are dropped with the uncommitted transaction.
                    PromptSelectionResult acSSPrompt = acDocEd.GetSelection(selLpCrvs);
                    if (acSSPrompt.Status == PromptStatus.Cancel) return;
                    if (acSSPrompt.Status == PromptStatus.Error) return;
                    SelectionSet acSSet = acSSPrompt.Value;
                    ObjectId[] acSSObjs = acSSet.GetObjectIds();
                    foreach (ObjectId acSSObj in acSSObjs)
                    {
                        var acEnt = acTrans.GetObject(acSSObj, OpenMode.ForRead) as Entity;
                        lpList.Add(acEnt);
                    }   // end foreach
                    // Switching to guides turns path mode off. An earlier acLoftCurv is kept but
                    // is not used, because isPath is now false.
                    isGuides = true;
                    isPath = false;
                    isSecOnly = false;
                }  // end if stringresult = guides
                else if (pmtResPath.StringResult == "Path")
                {
                    PromptEntityOptions peoPath = new PromptEntityOptions("")
                    {
                        Message = "\nSelect a Loft Path ",
                    };
                    // No allowed class is registered, so any entity can be picked. The Curve test
                    // comes from the as Curve cast below.
                    peoPath.SetRejectMessage("\nEntity must be a Curve.");
                    peoPath.AllowNone = true;
                    // Cancel or Error here leaves the command, as at the other selection prompts.
                    PromptEntityResult perPath = acDocEd.GetEntity(peoPath);
                    if (perPath.Status == PromptStatus.Cancel) return;
                    if (perPath.Status == PromptStatus.Error) return;
                    ObjectId idPath = perPath.ObjectId;
                    var tempPath = acTrans.GetObject(idPath, OpenMode.ForRead) as Curve;
                    // A non-curve pick prints a message and leaves the mode and the flags as they
                    // were. The outer loop then shows the menu again.
                    if (tempPath == null)
                    {
                        acDocEd.WriteMessage("\nProblem opening the Path Curve entity.");
                    }
                    else
                    {
                        acLoftCurv = tempPath;
                        isPath = true;
                        isGuides = false;
                        isSecOnly = false;
                    }
                }
                else if (pmtResPath.StringResult == "Cross sections only")
                {
                    // Returns to plain sections lofting. Guides gathered earlier stay in lpList
                    // but are not passed, because isGuides is false.
                    isSecOnly = true;
                    isGuides = false;
                    isPath = false;
                }
                else if (pmtResPath.StringResult == "Settings")
                {
                    // Shows the available settings once before the settings loop starts.
                    acDocEd.WriteMessage("\nRuled/Smooth fit/Closed/No normal/Normal to all sections/Normal to start section/Normal to end section/Normal to start+end sections/");
                    bool repeatSettings = true;
                    // Each keyword changes optBuilder in place, and a reply that matches no
                    // keyword returns to the outer menu. For example, Ruled followed by Smooth
                    // leaves Ruled false. Closed can only be set to true here, never back to
                    // false.
                    while (repeatSettings == true)
                    {
                        PromptKeywordOptions pKeoSettings = new PromptKeywordOptions("")
                        {
                            AllowNone = true,
                            Message = "\nEnter a Loft Option",
                        };
                        // Keyword names map to settings as follows: NOnormal gives NoNormal, N2All
                        // gives AllNormal, N2STart gives FirstNormal, N2End gives LastNormal and
                        // N2SE gives EndsNormal.
                        pKeoSettings.Keywords.Add("Ruled");
                        pKeoSettings.Keywords.Add("Smooth");
                        pKeoSettings.Keywords.Add("Closed");
                        pKeoSettings.Keywords.Add("NOnormal");
                        pKeoSettings.Keywords.Add("N2All");
                        pKeoSettings.Keywords.Add("N2STart");
                        pKeoSettings.Keywords.Add("N2End");
                        pKeoSettings.Keywords.Add("N2SE");
                        PromptResult pkeResSe = acDocEd.GetKeywords(pKeoSettings);
                        if (pkeResSe.StringResult == "Ruled") { optBuilder.Ruled = true; }
                        else if (pkeResSe.StringResult == "Smooth") { optBuilder.Ruled = false; }
                        else if (pkeResSe.StringResult == "Closed") { optBuilder.Closed = true; }
                        else if (pkeResSe.StringResult == "NOnormal") { optBuilder.NormalOption = LoftOptionsNormalOption.NoNormal; }
                        else if (pkeResSe.StringResult == "N2All") { optBuilder.NormalOption = LoftOptionsNormalOption.AllNormal; }
                        else if (pkeResSe.StringResult == "N2STart") { optBuilder.NormalOption = LoftOptionsNormalOption.FirstNormal; }
                        else if (pkeResSe.StringResult == "N2End") { optBuilder.NormalOption = LoftOptionsNormalOption.LastNormal; }
                        else if (pkeResSe.StringResult == "N2SE") { optBuilder.NormalOption = LoftOptionsNormalOption.EndsNormal; }
                        else repeatSettings = false;

                    }   // end while repeatSettings
                } // end settings
                else repeatOptions = false;
            } // end while repeatOptions
            // do CreateLoftedObjectX
            BlockTable acBlkTbl;
            // The block table is read only to look up the model space id.
            acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                            OpenMode.ForRead) as BlockTable;
            BlockTableRecord acBlkTblRec;
            // Model space is opened ForWrite because the new loft entity is appended to it.
            acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                            OpenMode.ForWrite) as BlockTableRecord;
            // Any exception from the loft call or the append skips Commit and lands in the empty
            // catch. The transaction then closes uncommitted and nothing is added.
            try
            {
                Entity obj;
                // The choice made at the first prompt decides which entity type is built. The mode
                // flags decide which arguments are passed.
                if (isSolid == true)
                {
                    Solid3d solidObj = new Solid3d();
                    // Sections-only passes an empty guide array and a null path. Guides passes
                    // lpList with a null path. Path passes an empty guide array with the curve.
                    // ToLoftOptions is called here, so every Settings change made in the menu is
                    // included.
                    if (isSecOnly == true) { solidObj.CreateLoftedSolid(objList.ToArray(), new Entity[0], null, optBuilder.ToLoftOptions()); }
                    else if (isGuides == true) { solidObj.CreateLoftedSolid(objList.ToArray(), lpList.ToArray(), null, optBuilder.ToLoftOptions()); }
                    else if (isPath == true) { solidObj.CreateLoftedSolid(objList.ToArray(), new Entity[0], acLoftCurv, optBuilder.ToLoftOptions()); }
                    // Both branches store their result in obj so the database steps after the
                    // if/else are written once.
                    obj = solidObj;
                }
                else
                {
                     LoftedSurface loftedSurfaceObj = new LoftedSurface();
                    // The surface call takes null for the guides where the solid call above passes
                    // an empty array.
                    if (isSecOnly == true) { loftedSurfaceObj.CreateLoftedSurface(objList.ToArray(), null, null, optBuilder.ToLoftOptions()); }
                    else if (isGuides == true) { loftedSurfaceObj.CreateLoftedSurface(objList.ToArray(), lpList.ToArray(), null, optBuilder.ToLoftOptions()); }
                    else if (isPath == true) { loftedSurfaceObj.CreateLoftedSurface(objList.ToArray(), new Entity[0], acLoftCurv, optBuilder.ToLoftOptions()); }
                    obj = loftedSurfaceObj;
                }
                // Defaults are applied first and the color is set after adding, so the current
                // color (Cecolor) is the one the new entity keeps.
                obj.SetDatabaseDefaults(acCurDb);
                acBlkTblRec.AppendEntity(obj);
                // Registering the entity with the transaction ties it to Commit: without Commit it
                // is discarded along with the transaction.
                acTrans.AddNewlyCreatedDBObject(obj, true);
                obj.Color = acCurDb.Cecolor;
                // Reached only when the loft, the append and the registration all succeeded.
                acTrans.Commit();
            }
            catch
            {
                // empty.
            }
            finally
            {
                acTrans.Dispose();
            }

        } // end CreateLoftedObjectX


        /// <summary>
        /// SWEEPX asks for solid or surface, the profiles, the path and then the sweep options. It
        /// sweeps every profile along the same path with the same options, so n profiles give n new
        /// entities.
        /// </summary>
        [CommandMethod("SWEEPX")]
        public static void SweepAlongPathX()
        {
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();
            PromptKeywordOptions PrOpSorSo = new PromptKeywordOptions("\nSweep a SOlid or a SUrface?");
            PrOpSorSo.AllowNone = false;
            PrOpSorSo.Keywords.Add("SOlid");
            PrOpSorSo.Keywords.Add("SUrface");
            PrOpSorSo.Keywords.Default = "SOlid";
            PromptResult pKResSorSo = acDocEd.GetKeywords(PrOpSorSo);
            // Only the exact keyword SOlid gives solids. Any other result, a cancelled prompt
            // included, gives swept surfaces.
            bool isSolid = pKResSorSo.StringResult == "SOlid";
            // ask to select sweep curves / regions
            PromptSelectionOptions acSSPrOpts = new PromptSelectionOptions();
            acSSPrOpts.MessageForAdding = "\nSelect profile-curves (Regions or Planar Curves) to SWEEP:";
            acSSPrOpts.AllowDuplicates = false;
            PromptSelectionResult acSSPrRes = acDocEd.GetSelection(acSSPrOpts);
            if (acSSPrRes.Status == PromptStatus.Cancel) return;
            if (acSSPrRes.Status == PromptStatus.Error) return;
            SelectionSet acSSet = acSSPrRes.Value;
            ObjectId[] acSSObjIds = acSSet.GetObjectIds();
            // The array is sized from the selection count and filled by index. A selected object
            // that is not an Entity leaves a null slot, which is checked in the creation loop.
            Entity[] sweepProfiles = new Entity[acSSet.Count];
            for (int i = 0; i < acSSet.Count; i++)
            {
                sweepProfiles[i] = acTrans.GetObject(acSSObjIds[i], OpenMode.ForRead) as Entity; // array of selected sweep profiles (planar curves only without crossing lines), each to be openned for read for later conditional access in processing 
            }
            SweepOptionsBuilder optBuilder = new SweepOptionsBuilder();
            // Align and Bank are set before the menu, so BANk reports a defined value even when it
            // was never changed.
            optBuilder.Align = SweepOptionsAlignOption.AlignSweepEntityToPath; // AlignSweepEntityToPath default
            optBuilder.Bank = false; // press up against 3d curve
            // ask to select path
            PromptEntityOptions acEnOptsPath = new PromptEntityOptions("");
            // AllowNone is false, so a path pick is required. No class filter is set; the Curve
            // check happens after the menu.
            acEnOptsPath.AllowNone = false;
            acEnOptsPath.Message = "\nSelect path along which to sweep";
            acEnOptsPath.SetRejectMessage("\nEntity must be a Curve.");
            PromptEntityResult acEnResPath = acDocEd.GetEntity(acEnOptsPath);
            if (acEnResPath.Status == PromptStatus.Cancel) return;
            // Only the result is kept here. The path is opened after the option menu closes.
            if (acEnResPath.Status == PromptStatus.Error) return;

            // Sweep options: Align Bank Scale Twist Draft-angle STart-draft-distance ENd-draft-distance
            bool repeatOptions = true;
            // Repeats until a reply matches none of the eight keywords, for example an Enter.
            while (repeatOptions == true)
            {
                PromptKeywordOptions pKeoSweep = new PromptKeywordOptions("")
                {
                    AllowNone = true,
                    Message = "\nEnter an Option",
                };
                pKeoSweep.Keywords.Add("Alignment");
                pKeoSweep.Keywords.Add("Basepoint");
                pKeoSweep.Keywords.Add("Scale");
                pKeoSweep.Keywords.Add("Twist");
                pKeoSweep.Keywords.Add("BANk");
                pKeoSweep.Keywords.Add("Draft-angle");
                pKeoSweep.Keywords.Add("STart-draft-distance");
                pKeoSweep.Keywords.Add("ENd-draft-distance");
                PromptResult pmtResSweep = acDocEd.GetKeywords(pKeoSweep);
                // Alignment opens its own loop, so several align choices can be tried. The last
                // one chosen stays in optBuilder.
                if (pmtResSweep.StringResult == "Alignment")
                {
                    bool repeatAlign = true;
                    // The printed legend pairs with the short keywords below: AE2p, No, TP2e and
                    // TE2p, in that order.
                    acDocEd.WriteMessage("\nAlign SweepEntity To Path/No Alignment/Translate Path To SweepEntity/Translate SweepEntity To Path");
                    while (repeatAlign == true)
                    {
                        PromptKeywordOptions pKeoAlign = new PromptKeywordOptions("")
                        {
                            AllowNone = true,
                            Message = "\nEnter an Align Option"
                        };
                        pKeoAlign.Keywords.Add("AE2p");
                        pKeoAlign.Keywords.Add("No");
                        pKeoAlign.Keywords.Add("TP2e");
                        pKeoAlign.Keywords.Add("TE2p");
                        // A reply that is not one of the four align keywords ends the inner loop
                        // and returns to the main menu.
                        PromptResult pkeResAl = acDocEd.GetKeywords(pKeoAlign);
                        if (pkeResAl.StringResult == "AE2p") { optBuilder.Align = SweepOptionsAlignOption.AlignSweepEntityToPath; }
                        else if (pkeResAl.StringResult == "No") { optBuilder.Align = SweepOptionsAlignOption.NoAlignment; }
                        else if (pkeResAl.StringResult == "TP2e") { optBuilder.Align = SweepOptionsAlignOption.TranslatePathToSweepEntity; }
                        else if (pkeResAl.StringResult == "TE2p") { optBuilder.Align = SweepOptionsAlignOption.TranslateSweepEntityToPath; }
                        else repeatAlign = false;
                    }   // end while repeatAlign
                }
                else if (pmtResSweep.StringResult == "Basepoint")
                {
                    // The picked point is stored as the builder's base point and applies to every
                    // profile swept below.
                    optBuilder.BasePoint = acDocEd.GetPoint("\nSelect Basis Point for the sweep").Value;
                } // end sweep option -> base point
                else if (pmtResSweep.StringResult == "Scale")
                {
                    // The entered value goes straight into the builder's ScaleFactor for all
                    // profiles.
                    optBuilder.ScaleFactor = acDocEd.GetDouble("\nEnter Scale Factor (double) :").Value;
                } // end sweep option -> scale factor
                else if (pmtResSweep.StringResult == "Twist")
                {
                    // GetAngle returns radians. With degree units, typing 90 stores about 1.5708.
                    optBuilder.TwistAngle = acDocEd.GetAngle("\nEnter Twist Angle (double) :").Value;
                } // end sweep option -> twist-angle
                else if (pmtResSweep.StringResult == "BANk")
                {
                    // Reports the current Bank value before asking, so the user sees what Enter
                    // would keep.
                    acDocEd.WriteMessage("\n Bank = {0}", optBuilder.Bank.ToString());
                    // keep rotation of sweep profile along path turning curves
                    PromptKeywordOptions pKeoBanks = new PromptKeywordOptions("")
                    {
                        AllowNone = true,
                        Message = "\nBank(rotate) the sweep profile along 3D Path ",
                    };
                    pKeoBanks.Keywords.Add("Yes");
                    pKeoBanks.Keywords.Add("No");
                    PromptResult pkeResBa = acDocEd.GetKeywords(pKeoBanks);
                    // Only Yes or No changes Bank. Enter or any other reply keeps the current
                    // value.
                    if (pkeResBa.StringResult == "Yes") { optBuilder.Bank = true; }
                    else if (pkeResBa.StringResult == "No") { optBuilder.Bank = false; }
                } // end sweep option
                else if (pmtResSweep.StringResult == "Draft-angle")
                {
                    // Stored in radians, like the twist angle.
                    optBuilder.DraftAngle = acDocEd.GetAngle("\nDraft Angle for Sweep :").Value;
                } // end sweep option
                else if (pmtResSweep.StringResult == "STart-draft-distance")
                {
                    // Stored as typed into the builder's StartDraftDist.
                    optBuilder.StartDraftDist = acDocEd.GetDouble("\nSTart-draft-distance :").Value;
                } // end sweep option
                else if (pmtResSweep.StringResult == "ENd-draft-distance")
                {
                    // Stored as typed into the builder's EndDraftDist.
                    optBuilder.EndDraftDist = acDocEd.GetDouble("\nEnd draft distance :").Value;
                } // end sweep option
                else repeatOptions = false;
            } // end while repeatOptions
            // The path is opened only now, after every prompt has been answered.
            ObjectId idPath = acEnResPath.ObjectId;
            var tmpPath = acTrans.GetObject(idPath, OpenMode.ForRead) as Curve;

            // A picked entity that is not a Curve ends the command before model space is opened,
            // so nothing is written.
            if (tmpPath == null)
            {
                acDocEd.WriteMessage("\nProblem opening the Path Curve entity.");
                return;
            }
            BlockTable acBlkTbl;
            acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                         OpenMode.ForRead) as BlockTable;
            BlockTableRecord acBlkTblRec;
            acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                            OpenMode.ForWrite) as BlockTableRecord;
            // A failure in any single sweep reaches the empty catch and skips Commit. Profiles
            // already swept in this run are then discarded as well.
            try
            {
                // One result per profile. For example, three profiles give three entities that
                // share the path and the option values.
                foreach (Entity sweepEntity in sweepProfiles)
                {
                    // A null slot returns from inside the try. The transaction closes without
                    // Commit, so results appended for earlier profiles are dropped too.
                    if (sweepEntity == null)
                    {
                        acDocEd.WriteMessage("\nProblem opening one of the selected sweep profiles.");
                        return;
                    }
                    Entity obj;
                    if (isSolid == true)
                    {
                        Solid3d solidObj = new Solid3d();
                        // ToSweepOptions builds an options object from the builder on each pass,
                        // so every profile gets the same settings.
                        solidObj.CreateSweptSolid(sweepEntity, tmpPath, optBuilder.ToSweepOptions());
                        obj = solidObj;
                    }
                    else
                    {
                        SweptSurface sweptObj = new SweptSurface();
                        sweptObj.CreateSweptSurface(sweepEntity, tmpPath, optBuilder.ToSweepOptions());
                        obj = sweptObj;
                    }
                    // Same order as in LOFTX: defaults, append, registration, then the current
                    // color.
                    obj.SetDatabaseDefaults(acCurDb);
                    acBlkTblRec.AppendEntity(obj);
                    acTrans.AddNewlyCreatedDBObject(obj, true);
                    obj.Color = acCurDb.Cecolor;
                }
                // Commits all swept entities together, after the last profile succeeds.
                acTrans.Commit();
            }
            catch
            {
                // empty.
            }
            finally
            {
                acTrans.Dispose();
            }
        } // end SweepAlongPathX

        /// <summary>
        /// EXTRUDEX asks for solid or surface and the profiles. It then loops on a height prompt
        /// whose keywords pick a direction, a path (solids only) or a taper angle. Each profile is
        /// extruded on its own, as a solid when it is planar and solid was chosen, otherwise as an
        /// extruded surface.
        /// </summary>
        [CommandMethod("EXTRUDEX")]
        public static void ExtrudeX()
        {
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();

            PromptKeywordOptions pKeoSorSo = new PromptKeywordOptions("\nExtrude a SOlid or a SUrface?");
            pKeoSorSo.AllowNone = false;
            pKeoSorSo.Keywords.Add("SOlid");
            pKeoSorSo.Keywords.Add("SUrface");
            // Unlike LOFTX and SWEEPX, the default keyword here is SUrface.
            pKeoSorSo.Keywords.Default = "SUrface";
            PromptResult pkeResSoSu = acDocEd.GetKeywords(pKeoSorSo);
            // Only the exact keyword SOlid gives solids. A cancelled prompt gives surfaces.
            bool isSolid = pkeResSoSu.StringResult == "SOlid";
            // ask to select extrusion curves / regions
            PromptSelectionOptions acSSeOpts = new PromptSelectionOptions();
            acSSeOpts.MessageForAdding = "\nSelect profile-curves (Regions or Curves) to EXTRUDE:";
            acSSeOpts.AllowDuplicates = false;
            PromptSelectionResult acSSPrRes = acDocEd.GetSelection(acSSeOpts);
            if (acSSPrRes.Status == PromptStatus.Cancel) return;
            if (acSSPrRes.Status == PromptStatus.Error) return;
            SelectionSet acSSet = acSSPrRes.Value;
            ObjectId[] acSSObjIds = acSSet.GetObjectIds();
            // Sized from the selection count. A selected object that is not an Entity leaves a
            // null slot, which the creation loop checks.
            Entity[] extrudeProfiles = new Entity[acSSet.Count];
            for (int i = 0; i < acSSet.Count; i++)
            {
                extrudeProfiles[i] = acTrans.GetObject(acSSObjIds[i], OpenMode.ForRead) as Entity; // array of selected extrusion profiles (planar curves), each to be openned for read for later access in processing 
            }
            // Set only by the Path keyword and read only when isPath is true.
            PromptEntityResult acEnResPath = null;
            // ask to specify height
            bool repeatHeight = true;
            // True only after a path pick returns a result that is neither Cancel nor Error.
            bool isPath = false;
            // Stays the zero vector unless Direction sets it or a height is turned into a vector
            // for each profile.
            Vector3d extrudeVector = new Vector3d();
            // Zero means "no height typed". The prompt forbids zero, so a typed height is never
            // mistaken for this marker.
            double globHei = 0;
            // Zero means "no taper". Any other value is applied to solids as a draft angle and to
            // surfaces as TaperAngle.
            double tapAngle = 0;
            // Ends on a typed height, on Direction or on Path. Taper-angle, Enter and other
            // replies repeat the prompt.
            while (repeatHeight == true)
            {
                // AllowZero false keeps 0 free as the "no height" marker in globHei. Negative
                // heights are accepted and extrude to the opposite side.
                PromptDoubleOptions pDoOptTall = new PromptDoubleOptions("") // ask for height
                {
                    Message = "\nSpecify height of extrusion or",
                    AllowZero = false,
                    AllowNone = true,
                };
                pDoOptTall.Keywords.Add("Direction");
                // Path is offered only for solids, so a surface extrusion never reaches the path
                // branch.
                if (isSolid == true)
                {
                    pDoOptTall.Keywords.Add("Path");
                }
                pDoOptTall.Keywords.Add("Taper-angle");

                // The reply is a number, a keyword or a status, and each case is handled
                // separately below.
                PromptDoubleResult pdoHeight = acDocEd.GetDouble(pDoOptTall);
                // Cancel or Error ends the command before any entity is opened for write.
                if (pdoHeight.Status == PromptStatus.Cancel) return;
                if (pdoHeight.Status == PromptStatus.Error) return;
                if (pdoHeight.Status == PromptStatus.Keyword)
                {
                    switch (pdoHeight.StringResult)
                    {
                        case "Direction":
                            var extrStrtPt = acDocEd.GetPoint("Start point of extrusion direction :").Value;
                            var extrEndPt = acDocEd.GetPoint("End point of extrusion direction :").Value;
                            // The vector is end point minus start point. For example, start
                            // (1,2,0) and end (1,2,5) give (0,0,5). Because globHei stays 0, this
                            // vector is used unchanged for every profile.
                            extrudeVector = new Vector3d(extrEndPt.X - extrStrtPt.X, extrEndPt.Y - extrStrtPt.Y, extrEndPt.Z - extrStrtPt.Z);
                            repeatHeight = false;
                            break;
                        case "Path":
                            PromptEntityOptions peoPath = new PromptEntityOptions("")
                            {
                                AllowNone = false,
                                Message = "\nSelect path along which to extrude",
                            };
                            peoPath.SetRejectMessage("\nEntity must be a Curve.");
                            acEnResPath = acDocEd.GetEntity(peoPath);
                            if (acEnResPath.Status == PromptStatus.Cancel) return;
                            if (acEnResPath.Status == PromptStatus.Error) return;
                            else isPath = true;
                            // Path mode ends the height loop. globHei stays 0 and the path
                            // replaces the vector for planar solid profiles.
                            repeatHeight = false;
                            break;
                        // No break from the loop here, so a height, Direction or Path is still
                        // asked for after the taper is set.
                        case "Taper-angle":
                            // Stored in radians. A second Taper-angle reply overwrites the first.
                            tapAngle = acDocEd.GetAngle("\nTaper Angle for extrusion :").Value;
                            break;
                        default: break;
                    }   // end switch
                } // end else if (pdoHeight.Status == PromptStatus.Keyword)
                else if (pdoHeight.Status == PromptStatus.OK)
                {
                    // Only the scalar is kept here. The direction is worked out for each profile
                    // inside the creation loop.
                    globHei = pdoHeight.Value;
                    repeatHeight = false;
                }
            } // end while repeatHeight
            // Left at its defaults except for DraftAngle. It is shared by all profiles, so a draft
            // angle set once stays set for later ones.
            SweepOptionsBuilder optBuilder = new SweepOptionsBuilder();
            BlockTable acBlkTbl;
            // Read only to find model space, which is opened ForWrite for the new solids and
            // surfaces.
            acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                         OpenMode.ForRead) as BlockTable;
            BlockTableRecord acBlkTblRec;
            acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                            OpenMode.ForWrite) as BlockTableRecord;
            try
            {
                // Profiles are handled one at a time. Each gets its own vector from globHei and
                // its own result entity.
                foreach (Entity extrEntity in extrudeProfiles)
                {
                    // A null slot returns from inside the try. Results already added for earlier
                    // profiles are dropped with the uncommitted transaction.
                    if (extrEntity == null)
                    {
                        acDocEd.WriteMessage("\nProblem opening one of the selected extrusion profiles.");
                        return;
                    }
                    // In height mode a planar profile is pushed along its plane normal scaled by
                    // the height. A circle in the XY plane with normal (0,0,1) and height 10 gives
                    // (0,0,10), and height -10 gives (0,0,-10). In Direction mode globHei is 0, so
                    // neither branch runs and the picked vector stays.
                    if (globHei != 0 && extrEntity.IsPlanar == true) //height
                    {
                        // normal to entityplane multiplied by glob height
                        extrudeVector = extrEntity.GetPlane().Normal.MultiplyBy(globHei);
                    }
                    else if (globHei != 0 && extrEntity.IsPlanar == false)
                    {
                        // A non-planar profile has no plane normal, so the height is applied along
                        // world Z. For example, height 10 gives (0,0,10).
                        extrudeVector = new Vector3d(0, 0, globHei);
                    }
                    // strictly planar curves can be extruded to 3D solids (warning if not: Outer wire must be non-null and on the plane of the extrude profile!)
                    if (isSolid == true && extrEntity.IsPlanar == true) // solid
                    {
                        // Only planar profiles reach this branch. A non-planar profile goes to the
                        // surface branch below even when SOlid was chosen.
                        Solid3d solidObj = new Solid3d();
                        // The taper reaches the solid through the builder's DraftAngle, which
                        // CreateExtrudedSolid reads via ToSweepOptions.
                        if (tapAngle != 0)
                        {
                            optBuilder.DraftAngle = tapAngle;
                        }
                        // In path mode the extrusion vector is ignored and the path curve decides
                        // the direction.
                        if (isPath == true)
                        {
                            // The path is opened again for each profile within the same
                            // transaction.
                            ObjectId idPath = acEnResPath.ObjectId;
                            var tmpPath = acTrans.GetObject(idPath, OpenMode.ForRead) as Curve;
                            // A path that is not a Curve ends the command before Commit, so
                            // earlier profiles are dropped too.
                            if (tmpPath == null)
                            {
                                acDocEd.WriteMessage("\nProblem opening the Path Curve entity.");
                                return;
                            }
                            // The DXF class name decides the route. A region is extruded as it is,
                            // and any other curve is first turned into a region.
                            if (extrEntity.ObjectId.ObjectClass.DxfName == "REGION")
                            {
                                solidObj.ExtrudeAlongPath((Region)extrEntity, tmpPath, tapAngle);
                            }
                            else
                            {
                                // A one-curve collection is the input CreateFromCurves expects.
                                var curves = new DBObjectCollection();
                                curves.Add(extrEntity);
                                // Only the first region made from the curve is used.
                                var regs = Region.CreateFromCurves(curves);
                                var reg = regs[0] as Region;
                                reg.SetDatabaseDefaults(acCurDb);
                                // The temporary region is appended and registered like the final
                                // entities, then erased right after the extrusion, so it does not
                                // remain in the drawing.
                                acBlkTblRec.AppendEntity(reg);
                                acTrans.AddNewlyCreatedDBObject(reg, true);
                                solidObj.ExtrudeAlongPath(reg, tmpPath, tapAngle);
                                // Erased and disposed once the solid exists, so only the extruded
                                // solid is left.
                                reg.Erase();
                                reg.Dispose();
                            }
                        }
                        else
                        {
                            // Without a path the solid follows extrudeVector. The builder's
                            // DraftAngle carries the taper.
                            solidObj.CreateExtrudedSolid(extrEntity, extrudeVector, optBuilder.ToSweepOptions());
                        }
                        // Same order as the other commands: defaults, append, registration, then
                        // the current color.
                        solidObj.SetDatabaseDefaults(acCurDb);
                        acBlkTblRec.AppendEntity(solidObj);
                        acTrans.AddNewlyCreatedDBObject(solidObj, true);
                        solidObj.Color = acCurDb.Cecolor;
                    }
                    else // surface
                    {
                        // Used for surface extrusions and for non-planar profiles when SOlid was
                        // chosen.
                        ExtrudedSurface extrudedSurfaceObj = new ExtrudedSurface();
                        extrudedSurfaceObj.CreateExtrudedSurface(extrEntity, extrudeVector, optBuilder.ToSweepOptions());
                        // The taper is set on the surface afterwards through TaperAngle, rather
                        // than through the builder as for solids.
                        if (tapAngle != 0)
                        {
                            extrudedSurfaceObj.TaperAngle = tapAngle;
                        }
                        extrudedSurfaceObj.SetDatabaseDefaults(acCurDb);
                        acBlkTblRec.AppendEntity(extrudedSurfaceObj);
                        acTrans.AddNewlyCreatedDBObject(extrudedSurfaceObj, true);
                        extrudedSurfaceObj.Color = acCurDb.Cecolor;
                    }
                }
                // Commits every extruded entity together, after the last profile succeeds.
                acTrans.Commit();
            }
            catch
            {
                // empty.
            }
            finally
            {
                acTrans.Dispose();
            }
        } // end ExtrudeX

        /// <summary>
        /// PLANESURFACEX converts closed planar entities into surfaces and leaves the sources in
        /// place. UsePickSet lets objects selected before the command serve as the selection. A
        /// four-sided 3D face that is not flat is first split into two triangular faces, and each
        /// triangle becomes its own surface.
        /// </summary>
        [CommandMethod("PLANESURFACEX", CommandFlags.UsePickSet)]
        public void CreateSurfaceFromEntity()
        {
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();

            PromptSelectionOptions opts = new PromptSelectionOptions();

            // The wording asks for closed planar entities, but the filter below only limits the
            // entity type.
            opts.MessageForAdding = "\nSelect closed planar Entities to convert to surfaces :";
            opts.AllowDuplicates = false;

            // The <OR and OR> markers wrap seven type names, so only those entity types can be
            // picked.
            TypedValue[] filterlist = new TypedValue[9]
            {
                new TypedValue((int)DxfCode.Operator,"<OR"),
                new TypedValue ((int)DxfCode.Start, "SPLINE"),
                new TypedValue ((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue ((int)DxfCode.Start, "ELLIPSE"),
                new TypedValue ((int)DxfCode.Start, "CIRCLE"),
                new TypedValue ((int)DxfCode.Start, "POLYLINE"),
                new TypedValue ((int)DxfCode.Start, "REGION"),
                new TypedValue ((int)DxfCode.Start, "3DFACE"),
                new TypedValue((int)DxfCode.Operator,"OR>"),
            };

            // Passing the filter to GetSelection drops any object of another type at selection
            // time.
            PromptSelectionResult opRes = acDocEd.GetSelection(opts, new SelectionFilter(filterlist));

            if (opRes.Status == PromptStatus.Cancel)
                return;

            if (opRes.Status == PromptStatus.Error)
                return;

            SelectionSet ss = opRes.Value;
            ObjectId[] ids = ss.GetObjectIds();

            // An exception while converting any entity reaches the empty catch and skips Commit,
            // so surfaces made for earlier entities are dropped too.
            try
            {
                
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                OpenMode.ForRead, false) as BlockTable;

                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite, false) as BlockTableRecord;

                // Each selected entity yields one surface, or two for a split 3D face.
                foreach (ObjectId id in ids)
                {
                    // Opened ForRead: the source entity is only read and stays in the drawing.
                    Entity ent = acTrans.GetObject(id, OpenMode.ForRead) as Entity;

                    // The DXF class name picks out 3D faces, which need the flatness check before
                    // conversion.
                    if (id.ObjectClass.DxfName == "3DFACE")
                    {
                        Face f = ent as Face;

                        // Vertex indexes 0 to 3 give the four corners, in the face's own order.
                        Point3d A = f.GetVertexAt(0);
                        Point3d B = f.GetVertexAt(1);
                        Point3d C = f.GetVertexAt(2);
                        Point3d D = f.GetVertexAt(3);

                        // The flatness test runs only when all four corners differ. A face with a
                        // repeated vertex, such as a three-sided one, goes straight to conversion.
                        if (A != B && A != C && A != D && B != C && B != D && C != D)
                        {
                            // Both planes contain the diagonal AC. One passes through D (axes DA
                            // and DC) and the other through B (axes BA and BC), so they coincide
                            // only when the face is flat. For example, with A(0,0,0), B(1,0,0),
                            // C(1,1,0) and D(0,1,1) the B plane is z=0 while the D plane has
                            // normal (1,-1,1), so the face is split.
                            Plane planeABCD = new Plane(D, new Vector3d(A.X - D.X, A.Y - D.Y, A.Z - D.Z), new Vector3d(C.X - D.X, C.Y - D.Y, C.Z - D.Z));
                        Plane planeBACD = new Plane(B, new Vector3d(A.X - B.X, A.Y - B.Y, A.Z - B.Z), new Vector3d(C.X - B.X, C.Y - B.Y, C.Z - B.Z));
                            // Not coplanar means the face is twisted, so it is cut along AC into
                            // two triangles that are each flat.
                            if (!planeABCD.IsCoplanarTo(planeBACD))
                            {
                                // Triangles ABC and CDA together cover the original face. All four
                                // edge flags are true, so every edge is visible.
                                Face f1 = new Face(A, B, C, true, true, true, true);
                                Face f2 = new Face(C, D, A, true, true, true, true);

                                // The temporary faces are appended and registered so they are
                                // database entities when CreateFrom reads them. They are erased
                                // below.
                                f1.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(f1);

                                f2.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(f2);

                                acTrans.AddNewlyCreatedDBObject(f1, true);
                                acTrans.AddNewlyCreatedDBObject(f2, true);

                                // Each triangle becomes its own surface, so one twisted face
                                // yields two surfaces.
                                Surface surface = Surface.CreateFrom(f1);

                                Surface surface2 = Surface.CreateFrom(f2);

                                surface.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(surface);
                                acTrans.AddNewlyCreatedDBObject(surface, true);

                                surface2.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(surface2);
                                acTrans.AddNewlyCreatedDBObject(surface2, true);

                                surface.Color = acCurDb.Cecolor;
                                surface2.Color = acCurDb.Cecolor;

                                // Erasing and disposing the helper faces leaves only the two new
                                // surfaces from this face.
                                f1.Erase();
                                f1.Dispose();
                                f2.Erase();
                                f2.Dispose();

                                // Both Plane objects are disposed once the comparison is done.
                                planeBACD.Dispose();
                                planeABCD.Dispose();
                            }
                            else
                            {
                                // A flat four-sided face is converted as it is, without splitting.
                                Surface surface = Surface.CreateFrom(ent);

                                surface.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(surface);

                                acTrans.AddNewlyCreatedDBObject(surface, true);

                                surface.Color = acCurDb.Cecolor;
                            }
                        }

                        else
                        {
                            // Reached when two or more corners coincide. The face is converted
                            // without the flatness test.
                            Surface surface = Surface.CreateFrom(ent);

                            surface.SetDatabaseDefaults(acCurDb);
                            acBlkTblRec.AppendEntity(surface);

                            acTrans.AddNewlyCreatedDBObject(surface, true);

                            surface.Color = acCurDb.Cecolor;
                        }
                    }

                    else
                    {
                        // Circles, ellipses, splines, polylines and regions are converted
                        // directly.
                        Surface surface = Surface.CreateFrom(ent);

                        surface.SetDatabaseDefaults(acCurDb);
                        acBlkTblRec.AppendEntity(surface);

                        acTrans.AddNewlyCreatedDBObject(surface, true);

                        surface.Color = acCurDb.Cecolor;
                    }
                }
                // Commits all created surfaces together, after the last entity succeeds.
                acTrans.Commit();
            }
            catch
            {
                // empty
            }
            finally
            {
                acTrans.Dispose();
            }

        }

        /// <summary>
        /// SLICEX cuts the selected solids and surfaces either by a plane through three picked
        /// points or by a picked surface. For surfaces it appends both halves from the slice
        /// result. For solids it appends the half that Slice returns, while the original solid is
        /// kept.
        /// </summary>
        [CommandMethod("SLICEX", CommandFlags.UsePickSet)]
        public void SliceSolidSurfaceBySurfaceX()
        {
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();

            PromptSelectionOptions opts = new PromptSelectionOptions();

            opts.MessageForAdding = "\nSelect 3D Solid and/or Surface entities to be sliced :";
            opts.AllowDuplicates = false;

            // Seven surface type names and 3DSOLID inside the OR group.
            TypedValue[] filterlist = new TypedValue[10]
            {
                new TypedValue((int)DxfCode.Operator,"<OR"),
                new TypedValue ((int)DxfCode.Start, "SURFACE"),
                new TypedValue ((int)DxfCode.Start, "SWEPTSURFACE"),
                new TypedValue ((int)DxfCode.Start, "LOFTEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "PLANESURFACE"),
                new TypedValue ((int)DxfCode.Start, "REVOLVEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "EXTRUDEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "NURBSURFACE"),
                new TypedValue ((int)DxfCode.Start, "3DSOLID"),
                new TypedValue((int)DxfCode.Operator,"OR>"),
            };

            // Only entities of the filtered types can be selected. Objects preselected before the
            // command are used through UsePickSet.
            PromptSelectionResult opRes = acDocEd.GetSelection(opts, new SelectionFilter(filterlist));

            if (opRes.Status == PromptStatus.Cancel)
                return;

            if (opRes.Status == PromptStatus.Error)
                return;

            SelectionSet ss = opRes.Value;
            ObjectId[] ids = ss.GetObjectIds();

            // Slice by plane or by surface
            PromptKeywordOptions PrOptb = new PromptKeywordOptions("\nSection by Plane(3 Points) or by Surface?");
            // AllowNone is false and Plane is the default keyword.
            PrOptb.AllowNone = false;
            PrOptb.Keywords.Add("Plane");
            PrOptb.Keywords.Add("Surface");
            PrOptb.Keywords.Default = "Plane";
            PromptResult pkRes2s = acDocEd.GetKeywords(PrOptb);
            // Only the exact keyword Plane picks the plane route. Any other result, a cancelled
            // prompt included, goes to the slicing-surface branch.
            bool isplane = pkRes2s.StringResult == "Plane";

            try
            {
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                OpenMode.ForRead, false) as BlockTable;

                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite, false) as BlockTableRecord;

                // The three points are asked for only after the selection and the keyword, inside
                // the try.
                if (isplane == true)
                {
                    Point3d pointA = new Point3d();
                    Point3d pointB = new Point3d();
                    Point3d pointC = new Point3d();
                    pointA = acDocEd.GetPoint("Pick 1st Plane point :").Value;
                    pointB = acDocEd.GetPoint("Pick 2nd Plane point :").Value;
                    pointC = acDocEd.GetPoint("Pick 3rd Plane point :").Value;
                    // The plane passes through all three points and is shared by every selected
                    // entity.
                    Plane slicePlane = new Plane(pointA, pointB, pointC);

                    foreach (ObjectId id in ids)
                    {
                        // Surfaces are recognised by their DXF class name. The names match the
                        // seven surface types in the filter.
                        if (id.ObjectClass.DxfName == "SURFACE" || id.ObjectClass.DxfName == "LOFTEDSURFACE" || id.ObjectClass.DxfName == "SWEPTSURFACE" || id.ObjectClass.DxfName == "PLANESURFACE" || id.ObjectClass.DxfName == "REVOLVEDSURFACE" || id.ObjectClass.DxfName == "EXTRUDEDSURFACE" || id.ObjectClass.DxfName == "NURBSURFACE")
                        {
                            // Opened ForWrite because the slice operates on the selected surface
                            // itself.
                            var surfaceObj = acTrans.GetObject(id, OpenMode.ForWrite) as Surface;
                            if (surfaceObj == null)
                            {
                                acDocEd.WriteMessage("\nProblem opening the selected entities.");
                                return;
                            }
                            // The result carries two parts, NewSurface and NegativeHalfSurface.
                            // Either may be null, which the checks below handle.
                            var Segment = surfaceObj.SliceByPlane(slicePlane);
                            var PosSementedHalf = Segment.NewSurface;
                            var NegSementedHalf = Segment.NegativeHalfSurface;
                            // The positive half gets the current color. The negative half below is
                            // appended without that color step.
                            if (PosSementedHalf != null)
                            {
                                PosSementedHalf.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(PosSementedHalf);
                                acTrans.AddNewlyCreatedDBObject(PosSementedHalf, true);
                                PosSementedHalf.Color = acCurDb.Cecolor;
                            }
                            if (NegSementedHalf != null)
                            {
                                NegSementedHalf.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(NegSementedHalf);
                                acTrans.AddNewlyCreatedDBObject(NegSementedHalf, true);
                            }
                        }
                        else if (id.ObjectClass == RXObject.GetClass(typeof(Solid3d)))
                        {
                            // Solids are matched by exact runtime class rather than by DXF name,
                            // and opened ForWrite for the slice.
                            var solidObj = acTrans.GetObject(id, OpenMode.ForWrite) as Solid3d;
                            if (solidObj == null)
                            {
                                acDocEd.WriteMessage("\nProblem opening the selected entities.");
                                return;
                            }
                            // With true, Slice also returns the other half as a new Solid3d. That
                            // half is appended, and the original solid keeps the remaining side.
                            var section = solidObj.Slice(slicePlane, true);
                            // This result is appended without SetDatabaseDefaults, unlike most of
                            // the other new entities here.
                            acBlkTblRec.AppendEntity(section);
                            acTrans.AddNewlyCreatedDBObject(section, true);
                            section.Color = acCurDb.Cecolor;
                        }
                    }
                }
                else
                {
                    // Picking is limited to surface classes. Each AddAllowedClass call uses exact
                    // matching, which is why every surface subtype is listed.
                    PromptEntityOptions pKeSl = new PromptEntityOptions("\nSelect the slicing surface :");
                    pKeSl.SetRejectMessage("\nEntity must be a 3D surface.");
                    pKeSl.AddAllowedClass(typeof(Surface), true);
                    pKeSl.AddAllowedClass(typeof(LoftedSurface), true);
                    pKeSl.AddAllowedClass(typeof(SweptSurface), true);
                    pKeSl.AddAllowedClass(typeof(PlaneSurface), true);
                    pKeSl.AddAllowedClass(typeof(RevolvedSurface), true);
                    pKeSl.AddAllowedClass(typeof(ExtrudedSurface), true);
                    pKeSl.AddAllowedClass(typeof(NurbSurface), true);
                    PromptEntityResult pkeResSl = acDocEd.GetEntity(pKeSl);
                    // Any status other than OK, Cancel included, ends the command with nothing
                    // committed.
                    if (pkeResSl.Status != PromptStatus.OK) return;
                    ObjectId idSl = pkeResSl.ObjectId;
                    // The cutting surface is opened once and reused for every selected entity. A
                    // null result is caught by the checks inside the loop.
                    var Blade = acTrans.GetObject(idSl, OpenMode.ForRead) as Surface;
                    foreach (ObjectId id in ids)
                    {
                        if (id.ObjectClass.DxfName == "SURFACE" || id.ObjectClass.DxfName == "LOFTEDSURFACE" || id.ObjectClass.DxfName == "SWEPTSURFACE" || id.ObjectClass.DxfName == "PLANESURFACE" || id.ObjectClass.DxfName == "REVOLVEDSURFACE" || id.ObjectClass.DxfName == "EXTRUDEDSURFACE" || id.ObjectClass.DxfName == "NURBSURFACE")
                        {
                            var surfaceObj = acTrans.GetObject(id, OpenMode.ForWrite) as Surface;
                            if (surfaceObj == null || Blade == null)
                            {
                                acDocEd.WriteMessage("\nProblem opening the selected entities.");
                                return;
                            }

                            // The selected surface is cut by the picked surface. The two halves
                            // are handled exactly as in the plane branch.
                            var Segment = surfaceObj.SliceBySurface(Blade);

                            var PosSementedHalf = Segment.NewSurface;
                            var NegSementedHalf = Segment.NegativeHalfSurface;
                            if (PosSementedHalf != null)
                            {

                                PosSementedHalf.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(PosSementedHalf);
                                acTrans.AddNewlyCreatedDBObject(PosSementedHalf, true);
                                // The same object as PosSementedHalf, reached through the slice
                                // result.
                                Segment.NewSurface.Color = acCurDb.Cecolor;
                            }
                            if (NegSementedHalf != null)
                            {
                                NegSementedHalf.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(NegSementedHalf);
                                acTrans.AddNewlyCreatedDBObject(NegSementedHalf, true);
                            }

                        }
                        else if (id.ObjectClass == RXObject.GetClass(typeof(Solid3d)))
                        {
                            var solidObj = acTrans.GetObject(id, OpenMode.ForWrite) as Solid3d;
                            if (solidObj == null || Blade == null)
                            {
                                acDocEd.WriteMessage("\nProblem opening the selected entities.");
                                return;
                            }
                            // As with a plane, true makes Slice return the other half as a new
                            // solid, which is then appended.
                            var section = solidObj.Slice(Blade, true);

                            acBlkTblRec.AppendEntity(section);
                            acTrans.AddNewlyCreatedDBObject(section, true);
                            section.Color = acCurDb.Cecolor;
                        }
                    }
                }
                // Commits all halves together. A failure on any entity discards everything this
                // run produced.
                acTrans.Commit();
            }
            catch
            {
                // empty
            }
            finally
            {
                acTrans.Dispose();
            }
        }

        /// <summary>
        /// SECTIONX intersects each selected solid or surface with a plane through three picked
        /// points. It adds the resulting section entities and leaves the sources unchanged.
        /// </summary>
        [CommandMethod("SECTIONX", CommandFlags.UsePickSet)]
        public void SectionSolidSurfaceByPlaneX()
        {
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();

            PromptSelectionOptions opts = new PromptSelectionOptions();

            opts.MessageForAdding = "\nSelect 3D Solid and/or Surface entities to be sectioned :";
            opts.AllowDuplicates = false;

            // The same eight entity types as SLICEX.
            TypedValue[] filterlist = new TypedValue[10]
            {
                new TypedValue((int)DxfCode.Operator,"<OR"),
                new TypedValue ((int)DxfCode.Start, "SURFACE"),
                new TypedValue ((int)DxfCode.Start, "SWEPTSURFACE"),
                new TypedValue ((int)DxfCode.Start, "LOFTEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "PLANESURFACE"),
                new TypedValue ((int)DxfCode.Start, "REVOLVEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "EXTRUDEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "NURBSURFACE"),
                new TypedValue ((int)DxfCode.Start, "3DSOLID"),
                new TypedValue((int)DxfCode.Operator,"OR>"),
            };

            PromptSelectionResult opRes = acDocEd.GetSelection(opts, new SelectionFilter(filterlist));

            // Cancel or Error ends the command before any point is asked for.
            if (opRes.Status == PromptStatus.Cancel) return;

            if (opRes.Status == PromptStatus.Error) return;

            SelectionSet ss = opRes.Value;
            ObjectId[] ids = ss.GetObjectIds();

            try
            {
                
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                OpenMode.ForRead, false) as BlockTable;

                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite, false) as BlockTableRecord;


                // The three points are asked for inside the try and define one plane shared by
                // every selected entity.
                Point3d pointA = new Point3d();
                Point3d pointB = new Point3d();
                Point3d pointC = new Point3d();
                pointA = acDocEd.GetPoint("Pick 1st Plane point :").Value;
                pointB = acDocEd.GetPoint("Pick 2nd Plane point :").Value;
                pointC = acDocEd.GetPoint("Pick 3rd Plane point :").Value;
                Plane slicePlane = new Plane(pointA, pointB, pointC);

                foreach (ObjectId id in ids)
                {
                    // The same seven surface names as the filter, listed in a different order.
                    if (id.ObjectClass.DxfName == "SURFACE" || id.ObjectClass.DxfName == "LOFTEDSURFACE" || id.ObjectClass.DxfName == "SWEPTSURFACE" || id.ObjectClass.DxfName == "PLANESURFACE" || id.ObjectClass.DxfName == "REVOLVEDSURFACE" || id.ObjectClass.DxfName == "NURBSURFACE" || id.ObjectClass.DxfName == "EXTRUDEDSURFACE")
                    {
                        // ForRead is enough, since sectioning does not change the surface.
                        var surfaceObj = acTrans.GetObject(id, OpenMode.ForRead) as Surface;
                        if (surfaceObj == null)
                        {
                            acDocEd.WriteMessage("\nProblem opening the selected entities.");
                            return;
                        }

                        // CreateSectionObjects returns the section entities as an array. A null
                        // array means nothing is added for this surface.
                        Entity[] Sections = surfaceObj.CreateSectionObjects(slicePlane);
                        if (Sections != null)
                        {
                            foreach (Entity section in Sections)
                            {
                                section.SetDatabaseDefaults(acCurDb);
                                acBlkTblRec.AppendEntity(section);
                                acTrans.AddNewlyCreatedDBObject(section, true);
                                section.Color = acCurDb.Cecolor;
                            }
                        }
                    }
                    else if (id.ObjectClass == RXObject.GetClass(typeof(Solid3d)))
                    {
                        // Solids are matched by exact runtime class and opened ForRead, because
                        // GetSection leaves the solid as it is.
                        var solidObj = acTrans.GetObject(id, OpenMode.ForRead) as Solid3d;
                        if (solidObj == null)
                        {
                            acDocEd.WriteMessage("\nProblem opening the selected entities.");
                            return;
                        }
                        // GetSection returns the cut through the solid in the plane as a new
                        // entity, which is added like the other results.
                        var section = solidObj.GetSection(slicePlane);
                        section.SetDatabaseDefaults(acCurDb);
                        acBlkTblRec.AppendEntity(section);
                        acTrans.AddNewlyCreatedDBObject(section, true);
                        section.Color = acCurDb.Cecolor;
                    }
                }
                // Commits every section together. An exception on any entity discards them all.
                acTrans.Commit();
            }
            catch
            {
                // empty
            }
            finally
            {
                acTrans.Dispose();
            }
        } // end SectionSolidSurfaceByPlaneX

        /// <summary>
        /// THICKENX reads one thickness and one side choice. It then turns each selected surface
        /// into a new solid of that thickness and keeps the source surface.
        /// </summary>
        [CommandMethod("THICKENX", CommandFlags.UsePickSet)]
        public void ThickenSurfaceX()
        {
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();

            PromptSelectionOptions opts = new PromptSelectionOptions();

            opts.MessageForAdding = "\nSelect Surface entities to thicken :";
            opts.AllowDuplicates = false;

            // Adds BODY to the seven surface types inside the OR group.
            TypedValue[] filterlist = new TypedValue[10]
            {
                new TypedValue((int)DxfCode.Operator,"<OR"),
                new TypedValue ((int)DxfCode.Start, "SURFACE"),
                new TypedValue ((int)DxfCode.Start, "SWEPTSURFACE"),
                new TypedValue ((int)DxfCode.Start, "LOFTEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "PLANESURFACE"),
                new TypedValue ((int)DxfCode.Start, "REVOLVEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "EXTRUDEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "NURBSURFACE"),
                new TypedValue ((int)DxfCode.Start, "BODY"),
                new TypedValue((int)DxfCode.Operator,"OR>"),
            };

            PromptSelectionResult opRes = acDocEd.GetSelection(opts, new SelectionFilter(filterlist));

            if (opRes.Status == PromptStatus.Cancel) return;
            if (opRes.Status == PromptStatus.Error) return;

            SelectionSet ss = opRes.Value;
            ObjectId[] ids = ss.GetObjectIds();
            // select thickness
            var thickness = acDocEd.GetDouble("\nThickness :").Value;
            // The thickness is asked first, then how to apply it. With Both, a thickness of 4 puts
            // 2 on each side, as the prompt says. With Single, all 4 go to one side.
            PromptKeywordOptions keoThSid = new PromptKeywordOptions("\nThicken both sides of surface (half of the thickness on each side)");
            keoThSid.AllowNone = false;
            keoThSid.Keywords.Add("Both");
            keoThSid.Keywords.Add("Single");
            keoThSid.Keywords.Default = "Single";
            PromptResult pkeResThSi = acDocEd.GetKeywords(keoThSid);
            // Single is the default, and only the exact keyword Both thickens on both sides.
            bool istwosides = pkeResThSi.StringResult == "Both";
            try
            {
                
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                OpenMode.ForRead, false) as BlockTable;

                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite, false) as BlockTableRecord;

                // One new solid per selected entity, all with the same thickness and side setting.
                foreach (ObjectId id in ids)
                {
                    var surfaceObj = acTrans.GetObject(id, OpenMode.ForRead) as Surface;
                    // An entity that does not open as a Surface ends the command, and solids made
                    // for earlier entities are dropped with it.
                    if (surfaceObj == null)
                    {
                        acDocEd.WriteMessage("\nProblem opening the selected entities.");
                        return;
                    }

                    Solid3d offsSolid;
                    // The flag is passed straight through as the second argument of Thicken.
                    if (istwosides == true)
                    {
                        offsSolid = surfaceObj.Thicken(thickness, true);
                    }
                    else
                    {
                        offsSolid = surfaceObj.Thicken(thickness, false);
                    }
                    // Same order as elsewhere: defaults, append, registration, then the current
                    // color.
                    offsSolid.SetDatabaseDefaults(acCurDb);
                    acBlkTblRec.AppendEntity(offsSolid);
                    acTrans.AddNewlyCreatedDBObject(offsSolid, true);
                    offsSolid.Color = acCurDb.Cecolor;
                }
                acTrans.Commit();
            }
            catch
            {
                // empty
            }
            finally
            {
                acTrans.Dispose();
            }

        }//end ThickenSurfaceX

        /// <summary>
        /// INTERFEREX intersects each selected solid or surface with one picked surface. It adds
        /// every resulting entity to model space and leaves the sources in place.
        /// </summary>
        [CommandMethod("INTERFEREX", CommandFlags.UsePickSet)]
        public void InterfereSolidsSurfacesX()
        {
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();

            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.MessageForAdding = "\nSelect 3D Solids and/or Surfaces to intersect :";
            opts.AllowDuplicates = false;

            TypedValue[] filterlist = new TypedValue[10]
            {
                new TypedValue((int)DxfCode.Operator,"<OR"),
                new TypedValue ((int)DxfCode.Start, "SURFACE"),
                new TypedValue ((int)DxfCode.Start, "SWEPTSURFACE"),
                new TypedValue ((int)DxfCode.Start, "LOFTEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "PLANESURFACE"),
                new TypedValue ((int)DxfCode.Start, "REVOLVEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "EXTRUDEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "NURBSURFACE"),
                new TypedValue ((int)DxfCode.Start, "3DSOLID"),
                new TypedValue((int)DxfCode.Operator,"OR>"),
            };

            PromptSelectionResult opRes = acDocEd.GetSelection(opts, new SelectionFilter(filterlist));

            if (opRes.Status == PromptStatus.Cancel) return;

            if (opRes.Status == PromptStatus.Error) return;

            SelectionSet ss = opRes.Value;

            ObjectId[] ids = ss.GetObjectIds();

            // The intersecting surface is picked after the selection. The allowed classes use
            // exact matching, so each surface subtype is listed.
            PromptEntityOptions pkeInSoSu = new PromptEntityOptions("\nSelect the intersecting surface :");
            pkeInSoSu.SetRejectMessage("\nEntity must be a 3D surface.");
            pkeInSoSu.AddAllowedClass(typeof(Surface), true);
            pkeInSoSu.AddAllowedClass(typeof(LoftedSurface), true);
            pkeInSoSu.AddAllowedClass(typeof(SweptSurface), true);
            pkeInSoSu.AddAllowedClass(typeof(PlaneSurface), true);
            pkeInSoSu.AddAllowedClass(typeof(RevolvedSurface), true);
            pkeInSoSu.AddAllowedClass(typeof(ExtrudedSurface), true);
            pkeInSoSu.AddAllowedClass(typeof(NurbSurface), true);
            PromptEntityResult pkeResInSoSu = acDocEd.GetEntity(pkeInSoSu);
            // Any status other than OK ends the command before the transaction writes anything.
            if (pkeResInSoSu.Status != PromptStatus.OK) return;
            ObjectId idInSoSu = pkeResInSoSu.ObjectId;
            try
            {
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                OpenMode.ForRead, false) as BlockTable;

                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite, false) as BlockTableRecord;
                // Opened once and reused for every selected entity. A null result is caught by the
                // checks in the loop.
                var intersectingSurface = acTrans.GetObject(idInSoSu, OpenMode.ForRead) as Surface;
                // Declared outside the loop. Each matching branch assigns it before the add step
                // below runs.
                Entity[] intersections = null;
                foreach (ObjectId id in ids)
                {
                    // Surfaces are matched by DXF class name and solids by exact runtime class in
                    // the next branch.
                    if (id.ObjectClass.DxfName == "SURFACE" || id.ObjectClass.DxfName == "LOFTEDSURFACE" || id.ObjectClass.DxfName == "SWEPTSURFACE" || id.ObjectClass.DxfName == "PLANESURFACE" || id.ObjectClass.DxfName == "REVOLVEDSURFACE" || id.ObjectClass.DxfName == "EXTRUDEDSURFACE" || id.ObjectClass.DxfName == "NURBSURFACE" || id.ObjectClass.DxfName == "BODY")
                    {
                        var surfaceObj = acTrans.GetObject(id, OpenMode.ForRead) as Surface;
                        if (surfaceObj == null || intersectingSurface == null)
                        {
                            acDocEd.WriteMessage("\nProblem opening the selected entities.");
                            return;
                        }

                        // The call is made on the picked surface with the selected entity as its
                        // argument, and it returns an array of new entities.
                        intersections = intersectingSurface.BooleanIntersect(surfaceObj);
                    }
                    else if (id.ObjectClass == RXObject.GetClass(typeof(Solid3d)))
                    {
                        // The solid is opened ForWrite before it is passed to BooleanIntersect.
                        var solidObj = acTrans.GetObject(id, OpenMode.ForWrite) as Solid3d;
                        if (solidObj == null || intersectingSurface == null)
                        {
                            acDocEd.WriteMessage("\nProblem opening the selected entities.");
                            return;
                        }
                        intersections = intersectingSurface.BooleanIntersect(solidObj);
                    }
                    // Each returned entity is added with defaults and the current color. A null
                    // array adds nothing.
                    if (intersections != null)
                    {
                        foreach (Entity intersect in intersections)
                        {
                            intersect.SetDatabaseDefaults(acCurDb);
                            acBlkTblRec.AppendEntity(intersect);
                            acTrans.AddNewlyCreatedDBObject(intersect, true);
                            intersect.Color = acCurDb.Cecolor;
                        }
                    }
                }
                // Commits all intersection results together. An exception on any entity discards
                // every result.
                acTrans.Commit();
            }
            catch
            {
                // empty
            }
            finally
            {
                acTrans.Dispose();
            }
        }//end InterfereX

        /// <summary>
        /// EDGEX explodes each selected solid, surface, region or body into pieces and adds those
        /// pieces to the current space. The source entities stay as they are. The transaction
        /// starts only after the selection, and there is no catch: an exception leaves the command
        /// once the finally has disposed the uncommitted transaction.
        /// </summary>
        [CommandMethod("EDGEX", CommandFlags.UsePickSet)]
        public void ExplodeEntitiesX()
        {
            //Explode Commands for Solid, Surface, Region, Body

            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;


            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.MessageForAdding = "\nSelect objects to create wireframe Edges : ";
            opts.AllowDuplicates = false;
            // Only objects in the current space can be picked, which matches where the pieces are
            // written.
            opts.RejectObjectsFromNonCurrentSpace = true;
            // Objects on locked layers can be picked, because they are only read.
            opts.RejectObjectsOnLockedLayers = false;

            // Ten entity types inside the OR group.
            TypedValue[] filterlist = new TypedValue[12]
            {
                new TypedValue((int)DxfCode.Operator,"<OR"),
                new TypedValue ((int)DxfCode.Start, "SURFACE"),
                new TypedValue ((int)DxfCode.Start, "SWEPTSURFACE"),
                new TypedValue ((int)DxfCode.Start, "LOFTEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "PLANESURFACE"),
                new TypedValue ((int)DxfCode.Start, "REVOLVEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "EXTRUDEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "NURBSURFACE"),
                new TypedValue ((int)DxfCode.Start, "3DSOLID"),
                new TypedValue ((int)DxfCode.Start, "REGION"),
                new TypedValue ((int)DxfCode.Start, "BODY"),
                new TypedValue((int)DxfCode.Operator,"OR>"),
            };

            PromptSelectionResult opRes = acDocEd.GetSelection(opts, new SelectionFilter(filterlist));

            // Any status other than OK returns before a transaction exists, so there is nothing to
            // dispose.
            if (opRes.Status != PromptStatus.OK)
                return;

            // A plain variable rather than a using declaration. The finally block below disposes
            // it.
            Transaction acTran = acCurDb.TransactionManager.StartTransaction();

            try
            {
                // One collection gathers the pieces from every selected object. For example, two
                // selected solids put all their pieces into this single list.
                DBObjectCollection sourceObjs = new DBObjectCollection();

                //Explode all Selections and add Outcomes to sourceObjs
                foreach (SelectedObject so in opRes.Value)
                {
                    // Opened ForRead: Explode fills the collection with new entities and does not
                    // change the source.
                    Entity ent = (Entity)acTran.GetObject(so.ObjectId, OpenMode.ForRead);
                    // The new pieces are not yet in the database. They are added in the loop
                    // below.
                    ent.Explode(sourceObjs);
                }

                //get Current Space where Geometry is written to
                BlockTableRecord acBlkTblRec = (BlockTableRecord)acTran.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForWrite);

                //Go through explosion results and add to Currentspace
                foreach (DBObject acDbObj in sourceObjs)
                {
                    // The direct cast assumes every exploded piece is an Entity. Anything else
                    // throws and ends the command without Commit.
                    Entity ent = (Entity)acDbObj;

                    ent.SetDatabaseDefaults(acCurDb);

                    ent.ColorIndex = 1;
                    
                    // Appended to the current space opened above, then registered so Commit keeps
                    // it.
                    acBlkTblRec.AppendEntity(ent);
                    acTran.AddNewlyCreatedDBObject(ent, true);
                    ent.Color = acCurDb.Cecolor;

                }//end foreach

                // Commits all pieces together, once every piece has been added.
                acTran.Commit();

            }//end try

            finally
            {
                acTran.Dispose();

            }//end finally

        }//end ExplodeEntitiesX

        /// <summary>
        /// SUBTRACTX first picks a base surface and then a set of tools. It subtracts each tool
        /// from the base on its own and appends each result as a new entity with the current color.
        /// </summary>
        [CommandMethod("SUBTRACTX", CommandFlags.UsePickSet)]
        public void SubtractSurfacesX()
        {
            //Boolean subtract the selected solids, surfaces or bodies from the first selected surface
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();

            // The base is picked before the tools, through a class-restricted entity prompt.
            PromptEntityOptions pkeSuft = new PromptEntityOptions("\nSelect the surface to subtract from :");
            pkeSuft.SetRejectMessage("\nEntity must be a 3D surface.");
            pkeSuft.AddAllowedClass(typeof(Surface), true);
            pkeSuft.AddAllowedClass(typeof(LoftedSurface), true);
            pkeSuft.AddAllowedClass(typeof(SweptSurface), true);
            pkeSuft.AddAllowedClass(typeof(PlaneSurface), true);
            pkeSuft.AddAllowedClass(typeof(RevolvedSurface), true);
            pkeSuft.AddAllowedClass(typeof(ExtrudedSurface), true);
            pkeSuft.AddAllowedClass(typeof(NurbSurface), true);
            // Body is accepted at this prompt as well as the surface classes.
            pkeSuft.AddAllowedClass(typeof(Body), true);
            PromptEntityResult pkeResSuft = acDocEd.GetEntity(pkeSuft);
            // Any status other than OK ends the command before the tool selection.
            if (pkeResSuft.Status != PromptStatus.OK) return;
            ObjectId idSuft = pkeResSuft.ObjectId;

            // Select Objects
            PromptSelectionOptions opts = new PromptSelectionOptions();

            opts.MessageForAdding = "\nSelect 3D Solids and /or Surfaces to subtract :";
            opts.AllowDuplicates = false;

            // Nine entity types inside the OR group, including 3DSOLID and BODY.
            TypedValue[] filterlist = new TypedValue[11]
            {
                new TypedValue((int)DxfCode.Operator,"<OR"),
                new TypedValue ((int)DxfCode.Start, "SURFACE"),
                new TypedValue ((int)DxfCode.Start, "SWEPTSURFACE"),
                new TypedValue ((int)DxfCode.Start, "LOFTEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "PLANESURFACE"),
                new TypedValue ((int)DxfCode.Start, "REVOLVEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "EXTRUDEDSURFACE"),
                new TypedValue ((int)DxfCode.Start, "NURBSURFACE"),
                new TypedValue ((int)DxfCode.Start, "3DSOLID"),
                new TypedValue ((int)DxfCode.Start, "BODY"),
                new TypedValue((int)DxfCode.Operator,"OR>"),
            };

            PromptSelectionResult opRes = acDocEd.GetSelection(opts, new SelectionFilter(filterlist));
            if (opRes.Status == PromptStatus.Cancel) return;
            if (opRes.Status == PromptStatus.Error) return;
            SelectionSet ss = opRes.Value;
            ObjectId[] ids = ss.GetObjectIds();
            try
            {
                
                BlockTable acBlkTbl;
                acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                OpenMode.ForRead, false) as BlockTable;

                BlockTableRecord acBlkTblRec;
                acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite, false) as BlockTableRecord;

                // Opened ForWrite as a Surface. An entity that does not cast to Surface gives
                // null, which the per-tool checks catch.
                var bodySuft = acTrans.GetObject(idSuft, OpenMode.ForWrite) as Surface;
                // Holds the result of the latest subtraction. It is reassigned for every tool.
                Entity bodyToAdd = null;

                // Each tool is subtracted from the same base on its own, so n tools give n
                // appended results.
                foreach (ObjectId id in ids)
                {
                    if (id.ObjectClass.DxfName == "SURFACE" || id.ObjectClass.DxfName == "LOFTEDSURFACE" || id.ObjectClass.DxfName == "SWEPTSURFACE" || id.ObjectClass.DxfName == "PLANESURFACE" || id.ObjectClass.DxfName == "REVOLVEDSURFACE" || id.ObjectClass.DxfName == "EXTRUDEDSURFACE" || id.ObjectClass.DxfName == "NURBSURFACE" || id.ObjectClass.DxfName == "BODY")
                    {

                        // The tool surface is opened ForWrite before it is passed to
                        // BooleanSubtract.
                        var surfaceObj = acTrans.GetObject(id, OpenMode.ForWrite) as Surface;
                        if (surfaceObj == null || bodySuft == null)
                        {
                            acDocEd.WriteMessage("\nProblem opening the selected entities.");
                            return;
                        }

                        // BooleanSubtract returns the result as an entity, which is added to model
                        // space right after.
                        bodyToAdd = bodySuft.BooleanSubtract(surfaceObj);

                        bodyToAdd.SetDatabaseDefaults(acCurDb);
                        acBlkTblRec.AppendEntity(bodyToAdd);
                        acTrans.AddNewlyCreatedDBObject(bodyToAdd, true);
                        bodyToAdd.Color = acCurDb.Cecolor;

                    }
                    else if (id.ObjectClass == RXObject.GetClass(typeof(Solid3d)))
                    {
                        // Solids are matched by exact runtime class and handled the same way as
                        // surface tools.
                        var solidObj = acTrans.GetObject(id, OpenMode.ForWrite) as Solid3d;
                        if (solidObj == null || bodySuft == null)
                        {
                            acDocEd.WriteMessage("\nProblem opening the selected entities.");
                            return;
                        }

                        bodyToAdd = bodySuft.BooleanSubtract(solidObj);

                        bodyToAdd.SetDatabaseDefaults(acCurDb);
                        acBlkTblRec.AppendEntity(bodyToAdd);
                        acTrans.AddNewlyCreatedDBObject(bodyToAdd, true);
                        bodyToAdd.Color = acCurDb.Cecolor;
                    }
                }
                // Commits every result together. A failure on any tool discards all of them.
                acTrans.Commit();
            }
            catch
            {
                // empty.
            }
            finally
            {
                acTrans.Dispose();
            }

        }//end SubtractX

        /// <summary>
        /// UNIONX first asks whether to unite surfaces or solids. For surfaces it folds the
        /// selection into one new surface, which it appends. For solids it merges every selected
        /// solid into the first one in place.
        /// </summary>
        [CommandMethod("UNIONX", CommandFlags.UsePickSet)]
        public void UnionSurfacesX()
        {
            Document acDoc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            using Transaction acTrans = acCurDb.TransactionManager.StartTransaction();
            // select union solid or surfaces
            PromptKeywordOptions pKeUnSoSu = new PromptKeywordOptions("\nUnion SOlids or a SUrfaces?");
            // AllowNone is false and SUrfaces is the default keyword.
            pKeUnSoSu.AllowNone = false;
            pKeUnSoSu.Keywords.Add("SOlids");
            pKeUnSoSu.Keywords.Add("SUrfaces");
            pKeUnSoSu.Keywords.Default = "SUrfaces";
            PromptResult pkeResUnSoSu = acDocEd.GetKeywords(pKeUnSoSu);
            // Only the exact keyword SUrfaces picks the surface route. Any other result, a
            // cancelled prompt included, leads to the solids prompt.
            bool isSurfaces = pkeResUnSoSu.StringResult == "SUrfaces";
            if (isSurfaces == true)
            {
                // select surfaces
                PromptSelectionOptions pSeOptSud = new PromptSelectionOptions();
                pSeOptSud.MessageForAdding = "Pick the Surfaces that you want to Union";
                // The seven surface type names inside the OR group. Solids and bodies are not
                // offered here.
                TypedValue[] fltr1 = new TypedValue[9]
                {
                    new TypedValue((int)DxfCode.Operator,"<OR"),
                    new TypedValue ((int)DxfCode.Start, "SURFACE"),
                    new TypedValue ((int)DxfCode.Start, "SWEPTSURFACE"),
                    new TypedValue ((int)DxfCode.Start, "LOFTEDSURFACE"),
                    new TypedValue ((int)DxfCode.Start, "PLANESURFACE"),
                    new TypedValue ((int)DxfCode.Start, "REVOLVEDSURFACE"),
                    new TypedValue ((int)DxfCode.Start, "EXTRUDEDSURFACE"),
                    new TypedValue ((int)DxfCode.Start, "NURBSURFACE"),
                    new TypedValue((int)DxfCode.Operator,"OR>"),
                };

                PromptSelectionResult pSeResuJ = acDocEd.GetSelection(pSeOptSud, new SelectionFilter(fltr1));

                // A status other than OK skips the union, and the using transaction closes without
                // Commit.
                if (pSeResuJ.Status == PromptStatus.OK)
                {
                    SelectionSet ss = pSeResuJ.Value;
                    ObjectId[] ids = ss.GetObjectIds();
                    // A placeholder, replaced by the first union result when z is 0.
                    Surface jsrfs = new Surface();

                    BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                    OpenMode.ForRead, false) as BlockTable;

                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                    OpenMode.ForWrite, false) as BlockTableRecord;

                    try
                    {
                        // Folds the selection from left to right. For ids s0 to s3: z=0 gives
                        // s0∪s1, z=1 is skipped because s1 is already in, z=2 adds s2 and z=3 adds
                        // s3.
                        for (int z = 0; z < ids.Length; z++)
                        {
                            if (z == 0)
                            {
                                // The first step reads both ids[0] and ids[1] and unites them.
                                jsrfs = ((Surface)acTrans.GetObject(ids[z], OpenMode.ForRead)).BooleanUnion((Surface)acTrans.GetObject(ids[z + 1], OpenMode.ForRead));
                            }
                            else if (z >= 2)
                            {
                                // Each later surface is united with the running result, which is
                                // then replaced.
                                jsrfs = jsrfs.BooleanUnion((Surface)acTrans.GetObject(ids[z], OpenMode.ForRead));
                            }
                        }

                        // Only the final union is added. The source surfaces remain in the
                        // drawing.
                        jsrfs.SetDatabaseDefaults(acCurDb);
                        acBlkTblRec.AppendEntity(jsrfs);
                        acTrans.AddNewlyCreatedDBObject(jsrfs, true);
                        jsrfs.Color = acCurDb.Cecolor;
                        // Commits the single united surface.
                        acTrans.Commit();
                    }
                    catch
                    {
                        // empty.
                    }
                    finally
                    {
                        acTrans.Dispose();
                    }

                }// end 
            } // end isSurfaces
            else
            {
                // select solids
                PromptSelectionOptions pSeOptSu = new PromptSelectionOptions();
                pSeOptSu.MessageForAdding = "Pick the Solids that you want to Union";

                // A single type entry needs no OR markers, so only 3D solids can be picked.
                TypedValue[] fltr1 = new TypedValue[1]
                {
                    new TypedValue ((int)DxfCode.Start, "3DSOLID"),
                };
                PromptSelectionResult pSeResuJ = acDocEd.GetSelection(pSeOptSu, new SelectionFilter(fltr1));

                // A status other than OK does nothing, and the transaction closes uncommitted.
                if (pSeResuJ.Status == PromptStatus.OK)
                {
                    SelectionSet ss = pSeResuJ.Value;
                    ObjectId[] ids = ss.GetObjectIds();

                    BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId,
                                                    OpenMode.ForRead, false) as BlockTable;

                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                    OpenMode.ForWrite, false) as BlockTableRecord;

                    try
                    {
                        for (int i = 0; i < 1; i++) // one pass: the Primary Solid takes in all the others, which are left empty
                        {
                            //select Primary Solid
                            var solid1 = acTrans.GetObject(ids[i], OpenMode.ForWrite) as Solid3d;

                            // Counts from the selection set, which has as many entries as ids.
                            // Every solid after the first is merged into solid1.
                            for (int j = i + 1; j < pSeResuJ.Value.Count; j++)
                            {
                                //select Secondary Solid
                                var solid2 = acTrans.GetObject(ids[j], OpenMode.ForWrite) as Solid3d;

                                //do Union with Primary and Secondary Solid -> resulting in Primary
                                solid1.BooleanOperation(BooleanOperationType.BoolUnite, solid2);
                            }
                        }
                        // No new entity is created. The commit keeps the changes made in place to
                        // the primary solid and to the others.
                        acTrans.Commit();
                    }
                    catch
                    {
                        // empty.
                    }
                    finally
                    {
                        acTrans.Dispose();
                    }
                }
            }
        }//end UnionX

    } // end class 
} // end namespace 
