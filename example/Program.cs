// Plays BricsCAD's part, on the stand-in in stubs/: opens a drawing, loads the plug-in's commands
// and runs what the user types, answering the prompts from the lines that follow, until the input ends.
using System;
using System.Reflection;

using Bricscad.ApplicationServices;
using Teigha.Colors;
using Teigha.DatabaseServices;
using Teigha.Geometry;

Database acCurDb = new Database();
using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
{
    var acBlkTbl = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
    var acBlkTblRec = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
    var acZ = new Vector3d(0, 0, 1);
    Entity[] acEnts =
    {
        new Circle(new Point3d(0, 0, 0), acZ, 5),
        new Circle(new Point3d(0, 0, 10), acZ, 3),
        new Circle(new Point3d(0, 0, 20), acZ, 4),
        new Line(new Point3d(0, 0, 0), new Point3d(0, 0, 20)),
        new Line(new Point3d(5, 0, 0), new Point3d(4, 0, 20)),
        new Face(new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 0), new Point3d(0, 10, 0), true, true, true, true),
        new Face(new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(10, 10, 5), new Point3d(0, 10, 0), true, true, true, true),
    };
    foreach (Entity acEnt in acEnts)
    {
        acEnt.ColorIndex = 7;
        acBlkTblRec.AppendEntity(acEnt);
        acTrans.AddNewlyCreatedDBObject(acEnt, true);
    }
    acTrans.Commit();
}
acCurDb.Cecolor = new Color(3);

var acDoc = new Document(acCurDb, Console.In, Console.Out);
acDoc.Editor.WriteMessage("Drawing:");
CommandLine.ListModelSpace(acDoc);
CommandLine.Run(acDoc, Assembly.Load("ObjectXCommands"));
Console.WriteLine();
