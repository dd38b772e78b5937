/*
 * Builds a wire-cut NC program from outlines drawn as lightweight polylines, each cut as a loop
 * back to its vertex 0, with every coordinate written relative to a picked origin. After a month
 * check it asks for the origin, the output path and cutter compensation, then loops per outline
 * through an approach point, labels A, B and S, a direction and a start point. Each segment
 * becomes a nine-field string record, which a field-by-field parser turns into G01, G02 or G03
 * lines between blocks copied from chosen head and tail files. Many locals live across outlines,
 * so values carry over unless a step resets them.
 */
using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace selrenex
{
    public partial class NcCommands : Form1
    {

        [CommandMethod("NC-WED")]
        public void GenerateLoopWireCut()
        {
            // acDBActive and acCurDb are the same active database. The first transactions start
            // from acDBActive, and the one that recolors and writes each outline starts from
            // acCurDb.
            Itjp.Ijcad.ApplicationServices.Document acDocActive = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Itjp.Ijcad.DatabaseServices.Database acDBActive = acDocActive.Database;
            Itjp.Ijcad.DatabaseServices.Database acCurDb = acDocActive.Database;
            Itjp.Ijcad.EditorInput.Editor ed = acDocActive.Editor;

            Itjp.Ijcad.Geometry.Point3d slpo;
            // overwriteDialog is shown only when the output path already exists, and it gets that
            // path through testData111 before it opens.
            Form6 overwriteDialog = new Form6();
            Form5 form5Input111 = new Form5();

            double startPointX = 0.0;
            double startPointY = 0.0;
            double pointBX = 0.0;
            // The x-values are shared scratch slots. In the vertex passes x9, x10 hold the next
            // vertex and x16, x17 hold vertex 0. In the writer loop x15, x14 are a move's target,
            // x7, x8 its start, x2, x4 an arc center, x5 the start angle, x6 the radius and x12
            // the end angle.
            double x2 = 0.0;
            double x3 = 0.0;
            double x4 = 0.0;
            double x5 = 0.0;
            double x6 = 0.0;
            double x7 = 0.0;
            double x8 = 0.0;
            double x9 = 0.0;
            double x10 = 0.0;
            double x12 = 0.0;
            double x14 = 0.0;
            double x15 = 0.0;
            double x16 = 0.0;
            double x17 = 0.0;
            double x18 = 0.0;
            double x19 = 0.0;
            double pointBY = 0.0;
            double y3 = 0.0;
            double polylineZ = 0.0;
            // k is cleared before each first vertex pass and set once vertex 0 has filled x3, y3
            // and the B point, so those values are taken only once per outline.
            int k = 0;
            int kk = 0;
            // kkk is 0 until a pass has handled its first vertex. That sends vertex 0 alone down
            // the kkk == 0 branch, which also stores it in x16, x17. It is cleared again before
            // the second pass of each outline.
            int kkk = 0;
            // t5 decides which lead-in layout is built, whether the segment fields are reversed,
            // and whether start and target are exchanged after parsing.
            int t5 = 0;
            // m5 is the index, 0 to 8, of the next field within the current nine-field record.
            // Every record has exactly nine fields, so m5 is back at 0 whenever an outline's list
            // starts, even though it is never reset.
            int m5 = 0;
            int t = 0;
            // p is 0 until an outline's first G01 has been written. Only that move carries the
            // G40, G41 or G42 prefix chosen through bb.
            int p = 0;
            Itjp.Ijcad.Geometry.Point2d pt0;
            string txtFileName;
            Itjp.Ijcad.DatabaseServices.Polyline acPoly;
            // anga holds an arc segment's start angle in radians. The Y-offset tests in the vertex
            // passes turn the 0 to π result of GetAngleTo into a value of up to about 2π.
            double anga = 0;
            double angb = 0;
            // bb is the compensation choice, 0, 1 or 2. It is used only to pick the prefix of each
            // outline's first cutting move.
            int bb = 0;
            int headerWritten = 0;
            int fieldTotal = 0;
            int fieldCount = 0;
            // asm and asm2 carry segment records as text, nine strings per record: next X, next Y,
            // current X, current Y, center X, center Y, start angle, radius, end angle. A straight
            // record puts 9999.999 in both center fields and 0.000 in the last three, or 0.001
            // when it starts at the last vertex and closes the loop.
            List<string> asm = new List<string>();
            List<string> asm2 = new List<string>();
            DateTime dt = DateTime.Now;
            int yr1 = dt.Year;
            int mon = dt.Month;
            int T5 = 0;

            // T5 becomes 1 only when the current year and month equal one of the two pairs tested
            // here. In any other month the whole command is skipped, and only the message box in
            // the else branch appears.
            if (yr1 == 2025 && mon == 1 && T5 == 0)
            {
                T5 = 1;
            }
            if (yr1 == 2025 && mon == 2 && T5 == 0)
            {
                T5 = 1;
            }
            if (T5 == 1)
            {
                // This transaction covers the origin prompt and its label. It is committed on
                // success. A cancelled prompt returns before slpo is assigned, so slpo is always
                // set when later code reads it.
                using (Transaction acTrans = acDBActive.TransactionManager.StartTransaction())
                {
                    ed.WriteMessage("\nループ形状のワイヤカット加工プログラム");
                    // The picked point becomes slpo, which every X and Y in the program subtracts.
                    // A vertex at (110.5, 20) with the origin at (100, 0) is written as
                    // X10.500Y20.000.
                    Itjp.Ijcad.EditorInput.PromptPointOptions pPtOptsw = new Itjp.Ijcad.EditorInput.PromptPointOptions("\n原点ポイント: ");
                    Itjp.Ijcad.EditorInput.PromptPointResult pPtRest = ed.GetPoint(pPtOptsw);
                    if (pPtRest.Status == Itjp.Ijcad.EditorInput.PromptStatus.OK)
                    {
                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", pPtRest.Value.X, pPtRest.Value.Y, pPtRest.Value.Z);

                        using (Itjp.Ijcad.DatabaseServices.ResultBuffer rbPan = new Itjp.Ijcad.DatabaseServices.ResultBuffer())
                        {
                            // The tokens read as two commands: osnap set to none, then text placed
                            // at the origin with 5 and 0 for the height and rotation prompts and O
                            // as its string. Turning object snap off first keeps the points passed
                            // here and later from snapping to nearby geometry.
                            rbPan.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "osnap"));
                            rbPan.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "none"));
                            rbPan.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "text"));
                            rbPan.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Point2d, new Itjp.Ijcad.Geometry.Point2d(pPtRest.Value.X, pPtRest.Value.Y)));

                            rbPan.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 5));
                            rbPan.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 0));
                            rbPan.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "O"));

                            acedCmd(rbPan.ResbufObject);
                        }
                        acTrans.Commit();

                        slpo = pPtRest.Value;
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pPtRest.Status);
                        return;
                    }
                }

                Itjp.Ijcad.EditorInput.PromptSelectionResult acSSPrompt = ed.SelectImplied();

                // The output path comes from an open-file prompt. Its StringResult is echoed,
                // handed to the dialog and checked with File.Exists before the prompt's status is
                // tested.
                Itjp.Ijcad.EditorInput.PromptFileNameResult pfn = ed.GetFileNameForOpen("NCデータ作成ファイルを記入");
                ed.WriteMessage("\nﾌｧｲﾙ名： {0}", pfn.StringResult);

                overwriteDialog.testData111 = pfn.StringResult;

                // An existing file needs confirmation. Cancel ends the command before anything is
                // opened or written, and any other result lets the StreamWriter below overwrite
                // the file.
                if (File.Exists(pfn.StringResult))
                {
                    if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                        return;
                    }
                }

                // All writing happens inside this branch, so a cancelled file prompt goes straight
                // to the closing messages.
                if (pfn.Status == Itjp.Ijcad.EditorInput.PromptStatus.OK)
                {
                    // This transaction spans only the compensation prompt and is disposed in
                    // finally without a commit; nothing inside it reads or changes the database.
                    Itjp.Ijcad.DatabaseServices.Transaction acTrans = acDBActive.TransactionManager.StartTransaction();
                    try
                    {
                        ed.WriteMessage("\n結果は {0} です", pfn.StringResult);
                        // txtFileName is built from the path but the output is written to pfn.StringResult
                        // itself, without the ".txt" suffix.
                        txtFileName = pfn.StringResult + ".txt";
                        // 工具径補正

                        Itjp.Ijcad.EditorInput.PromptDoubleOptions compensationOptions = new Itjp.Ijcad.EditorInput.PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                        Itjp.Ijcad.EditorInput.PromptDoubleResult compensationResult;
                        compensationResult = ed.GetDouble(compensationOptions);
                        if (compensationResult.Status == Itjp.Ijcad.EditorInput.PromptStatus.OK)
                        {
                            ed.WriteMessage("\n工具径補正は{0}", compensationResult.Value);
                            // The cast truncates, so 1.7 becomes 1. Only 0, 1 and 2 produce a G40,
                            // G41 or G42 prefix later; any other value ends the command.
                            bb = (int)compensationResult.Value;
                            // The range test runs after the cast truncates toward zero. So -0.5
                            // becomes 0 and is accepted as G40, 2.9 becomes 2 and is accepted as
                            // G42, and 3 is rejected.
                            if (bb < 0 || bb > 2)
                            {
                                ed.WriteMessage("\n入力値が範囲外です、中断します");
                                return;
                            }

                        }
                        else
                        {
                            ed.WriteMessage("\nステータス {0}", compensationResult.Status);
                            return;
                        }
                        //wire start
                        Itjp.Ijcad.EditorInput.PromptDoubleOptions wireConnectOptions = new Itjp.Ijcad.EditorInput.PromptDoubleOptions("\nﾜｲﾔ結線< なし--0, あり--1>:");
                    }
                    finally
                    {
                        if (acTrans != null) acTrans.Dispose();
                    }

                    // The first pick happens before the file is opened. SetRejectMessage is called
                    // ahead of AddAllowedClass, as that call expects. The true argument limits the
                    // pick to the Polyline class itself, not to derived classes.
                    Itjp.Ijcad.EditorInput.PromptEntityOptions peo0 = new Itjp.Ijcad.EditorInput.PromptEntityOptions("\nポリラインを選択:");
                    peo0.SetRejectMessage("\nポリラインではありません");
                    peo0.AddAllowedClass(typeof(Itjp.Ijcad.DatabaseServices.Polyline), true);

                    // A cancelled first pick returns here, before any output file has been
                    // created.
                    Itjp.Ijcad.EditorInput.PromptEntityResult per = ed.GetEntity(peo0);
                    if (per.Status != Itjp.Ijcad.EditorInput.PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", per.Status);
                        return;
                    }

                    // One program file collects every polyline picked in the loop below. The
                    // header is written once, and M02 with % is written when a cancelled or
                    // non-polyline pick ends the loop.
                    using (StreamWriter sw = new StreamWriter(pfn.StringResult))
                    {
                        // The writer has already created the file or emptied an existing one. So a
                        // first pick that is not an LWPOLYLINE returns and leaves an empty file
                        // behind.
                        ed.WriteMessage("\n図形は: {0}", per.ObjectId.ObjectClass.DxfName);
                        if (per.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                        {
                            ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                            return;
                        }

                        // The loop repeats while each new pick at the end of an iteration is still
                        // an LWPOLYLINE. per is reassigned near the bottom of the loop; a cancelled
                        // pick ends the loop.
                        while (per.Status == Itjp.Ijcad.EditorInput.PromptStatus.OK && per.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                        {
                            // tr serves the first vertex pass and the A and B labels. It is
                            // disposed in the outer finally, after acTrans2, on every exit from
                            // the iteration, including early returns.
                            Itjp.Ijcad.DatabaseServices.Transaction tr = acDBActive.TransactionManager.StartTransaction();
                            try
                            {

                                if (per.Status != Itjp.Ijcad.EditorInput.PromptStatus.OK) return;


                                // The as cast gives null for an object that is not a Polyline. In
                                // that case the first vertex pass and the A and B labels are
                                // skipped.
                                Itjp.Ijcad.DatabaseServices.Polyline pline = tr.GetObject(per.ObjectId, Itjp.Ijcad.DatabaseServices.OpenMode.ForRead) as Itjp.Ijcad.DatabaseServices.Polyline;

                                // Cancelling the approach point returns from the whole command.
                                // The using block then closes the program file at whatever point
                                // it has reached.
                                Itjp.Ijcad.EditorInput.PromptPointResult approachPoint = ed.GetPoint("\nアプローチポイントは：");

                                if (approachPoint.Status != Itjp.Ijcad.EditorInput.PromptStatus.OK) return;

                                using (Itjp.Ijcad.DatabaseServices.ResultBuffer rbes = new Itjp.Ijcad.DatabaseServices.ResultBuffer())
                                {
                                    // The tokens switch to the top view and draw a circle of
                                    // radius 0.04 at the approach point. They then zoom with O and
                                    // L, run trim with L followed by the approach point, zoom back
                                    // with P, and place the text P of height 5 and rotation 0 at
                                    // that point. The empty strings end each selection as an Enter
                                    // press would.
                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "_view"));
                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "_top"));
                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "circle"));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Point3d, new Itjp.Ijcad.Geometry.Point3d(approachPoint.Value.X, approachPoint.Value.Y, approachPoint.Value.Z)));
                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 0.04));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "zoom"));
                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "O"));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "L"));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, ""));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "trim"));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "L"));
                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, ""));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Point3d, new Itjp.Ijcad.Geometry.Point3d(approachPoint.Value.X, approachPoint.Value.Y, approachPoint.Value.Z)));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, ""));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "zoom"));

                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "P"));


                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "text"));
                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Point3d, new Itjp.Ijcad.Geometry.Point3d(approachPoint.Value.X, approachPoint.Value.Y, approachPoint.Value.Z)));


                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 5));
                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 0));
                                    rbes.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "P"));

                                    acedCmd(rbes.ResbufObject);
                                }

                                // Resetting k makes this outline's vertex 0 the A point and its
                                // vertex 2 the B point in the pass below.
                                k = 0;


                                if (pline != null)
                                {
                                    // The pass visits every vertex index, the last one too. The
                                    // segment from the last vertex ends at x16, x17, the stored
                                    // vertex 0, so each outline is handled as a loop.
                                    for (int b = 0; b <= pline.NumberOfVertices - 1; b++)
                                    {
                                        if (k == 0)
                                        {
                                            // x3, y3, polylineZ take vertex 0, where label "A" goes. pointBX,
                                            // pointBY take vertex 2, where label "B" goes, or the last
                                            // vertex when the polyline has only two.
                                            x3 = pline.GetPoint3dAt(b).X;
                                            y3 = pline.GetPoint3dAt(b).Y;
                                            polylineZ = pline.GetPoint3dAt(b).Z;

                                            pointBX = pline.GetPoint3dAt(Math.Min(b + 2, pline.NumberOfVertices - 1)).X;
                                            pointBY = pline.GetPoint3dAt(Math.Min(b + 2, pline.NumberOfVertices - 1)).Y;
                                            k = 1;
                                        }
                                        var segType = pline.GetSegmentType(b);
                                        // Every vertex after the first comes here. The previous
                                        // iteration set x9, x10 to this vertex, so they serve as
                                        // the segment's start.
                                        if (kkk != 0)
                                        {
                                            var arc = pline.GetArcSegmentAt(b);

                                            // apu runs from the arc center to the point
                                            // Polar2Points returns for angle 0 and distance 10. It
                                            // is the reference that both vertex angles are
                                            // measured from.
                                            pt0 = Polar2Points(new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y), 0, 10);

                                            var pt00 = new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y);
                                            var apu = pt00.GetVectorTo(pt0);
                                            var pt1 = new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y);

                                            // ad1 points from the center to the segment start and
                                            // ad2 to its end. The end is the next vertex, or x16,
                                            // x17 when the segment starts at the last vertex.
                                            var ad1 = pt1.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(x9, x10));
                                            var ad2 = ad1;
                                            if (b == pline.NumberOfVertices - 1)
                                            {
                                                var pt2 = new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y);
                                                ad2 = pt2.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(x16, x17));
                                            }
                                            else
                                            {
                                                var pt1t = new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y);
                                                ad2 = (pt1t.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(pline.GetPoint3dAt(b + 1).X, pline.GetPoint3dAt(b + 1).Y)));
                                            }

                                            // GetAngleTo gives an unsigned angle from 0 to π. A
                                            // start vertex below the reference and one mirrored
                                            // above it therefore give the same value, and the
                                            // Y-offset tests below separate them.
                                            anga = (apu.GetAngleTo(ad1));
                                            angb = (apu.GetAngleTo(ad2));
                                            x18 = (x9 - arc.Center.X);
                                            x19 = (x10 - arc.Center.Y);
                                            // When the start vertex is at or below the center's Y,
                                            // the angle is measured the other way round. A
                                            // GetAngleTo result of 1.5708 with x19 = -5 becomes
                                            // 6.28318 - 1.5708 = 4.71238.
                                            if (x19 <= 0)
                                            {
                                                anga = 6.28318 - anga;
                                                angb = 6.28318 - angb;
                                            }
                                            // This test covers a vertex above the center with an
                                            // angle just over 3.14159. Since GetAngleTo stays at
                                            // or below π, only values between 3.14159 and π reach
                                            // it.
                                            if (x19 > 0 && anga > 3.14159)
                                            {
                                                anga = 6.28318 - anga;
                                                angb = 6.28318 - angb;
                                            }
                                            Itjp.Ijcad.Geometry.Point2d arcEndPoint = (Polar2Points(new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y), anga + arc.EndAngle, arc.Radius));
                                            // A segment whose arc reports radius 1 and center 0,0
                                            // is written as a straight record, with center markers
                                            // in place of arc data.
                                            if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                            {
                                                // From the last vertex the target is x16, x17,
                                                // vertex 0, which closes the loop. From any other
                                                // vertex it is vertex b + 1.
                                                if (b == pline.NumberOfVertices - 1)
                                                {
                                                    asm.Add(x16.ToString("0.000"));
                                                    asm.Add(x17.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    asm.Add(pline.GetPoint3dAt(b + 1).X.ToString("0.000"));
                                                    asm.Add(pline.GetPoint3dAt(b + 1).Y.ToString("0.000"));
                                                }
                                                asm.Add(pline.GetPoint3dAt(b).X.ToString("0.000"));
                                                asm.Add(pline.GetPoint3dAt(b).Y.ToString("0.000"));


                                                // The 9999.999 pair in the center fields is what the
                                                // writer tests for when it chooses G01 instead of an
                                                // arc.
                                                asm.Add("9999.999");
                                                asm.Add("9999.999");

                                                // 0.001 in all three trailing fields flags the
                                                // closing segment. The writer compares each field
                                                // with 0.001 to choose its closing output.
                                                if (b == pline.NumberOfVertices - 1)
                                                {
                                                    asm.Add("0.001");
                                                    asm.Add("0.001");
                                                    asm.Add("0.001");
                                                }
                                                else
                                                {
                                                    asm.Add("0.000");
                                                    asm.Add("0.000");
                                                    asm.Add("0.000");
                                                }
                                            }
                                            else
                                            {
                                                // An arc record stores center, start angle, radius
                                                // and end angle. Each is rounded to three decimals
                                                // by the format string in this pass.
                                                if (b == pline.NumberOfVertices - 1)
                                                {
                                                    asm.Add(x16.ToString("0.000"));
                                                    asm.Add(x17.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    asm.Add(pline.GetPoint3dAt(b + 1).X.ToString("0.000"));
                                                    asm.Add(pline.GetPoint3dAt(b + 1).Y.ToString("0.000"));
                                                }

                                                asm.Add(pline.GetPoint3dAt(b).X.ToString("0.000"));
                                                asm.Add(pline.GetPoint3dAt(b).Y.ToString("0.000"));


                                                asm.Add(arc.Center.X.ToString("0.000"));
                                                asm.Add(arc.Center.Y.ToString("0.000"));
                                                asm.Add(anga.ToString("0.000"));
                                                asm.Add(arc.Radius.ToString("0.000"));
                                                asm.Add(arc.EndAngle.ToString("0.000"));
                                            }

                                        }

                                        // This branch handles a pass's vertex 0 and then raises
                                        // kkk, so at most one vertex per pass takes it. The vertex
                                        // itself is read as the start, because this pass has not
                                        // yet set x9, x10 to it.
                                        if (kkk == 0)
                                        {
                                            var arc2 = pline.GetArcSegmentAt(b);

                                            pt0 = Polar2Points(new Itjp.Ijcad.Geometry.Point2d(arc2.Center.X, arc2.Center.Y), 0, 10);
                                            var cgp = new Itjp.Ijcad.Geometry.Point2d(arc2.Center.X, arc2.Center.Y);
                                            var apu = cgp.GetVectorTo(pt0);
                                            var cpgj = new Itjp.Ijcad.Geometry.Point2d(arc2.Center.X, arc2.Center.Y);
                                            var ad1 = (cpgj.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(pline.GetPoint3dAt(b).X, pline.GetPoint3dAt(b).Y)));
                                            var ad2 = ad1;
                                            if (b == pline.NumberOfVertices - 1)
                                            {
                                                ad2 = (cpgj.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(x16, x17)));
                                            }
                                            else
                                            {
                                                ad2 = (cpgj.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(pline.GetPoint3dAt(b + 1).X, pline.GetPoint3dAt(b + 1).Y)));
                                            }

                                            anga = (apu.GetAngleTo(ad1));
                                            angb = (apu.GetAngleTo(ad2));
                                            // x19 is the start vertex's Y offset from the center,
                                            // the value that the two angle tests below use.
                                            x18 = (pline.GetPoint3dAt(b).X - arc2.Center.X);
                                            x19 = (pline.GetPoint3dAt(b).Y - arc2.Center.Y);
                                            if (x19 <= 0)
                                            {
                                                anga = 6.28318 - anga;
                                                angb = 6.28318 - angb;
                                            }
                                            if (x19 > 0 && anga > 3.14159)
                                            {
                                                anga = 6.28318 - anga;
                                                angb = 6.28318 - angb;
                                            }

                                            Itjp.Ijcad.Geometry.Point2d arcEndPoint = (Polar2Points(new Itjp.Ijcad.Geometry.Point2d(arc2.Center.X, arc2.Center.Y), anga + arc2.EndAngle, arc2.Radius));
                                            if (arc2.Radius == 1 && arc2.Center.X == 0 && arc2.Center.Y == 0)
                                            {
                                                if (b == pline.NumberOfVertices - 1)
                                                {
                                                    asm.Add(x16.ToString("0.000"));
                                                    asm.Add(x17.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    asm.Add(pline.GetPoint3dAt(b + 1).X.ToString("0.000"));
                                                    asm.Add(pline.GetPoint3dAt(b + 1).Y.ToString("0.000"));
                                                }
                                                asm.Add(pline.GetPoint3dAt(b).X.ToString("0.000"));
                                                asm.Add(pline.GetPoint3dAt(b).Y.ToString("0.000"));


                                                asm.Add("9999.999");
                                                asm.Add("9999.999");

                                                if (b == pline.NumberOfVertices - 1)
                                                {
                                                    asm.Add("0.001");
                                                    asm.Add("0.001");
                                                    asm.Add("0.001");
                                                }
                                                else
                                                {
                                                    asm.Add("0.000");
                                                    asm.Add("0.000");
                                                    asm.Add("0.000");
                                                }
                                            }
                                            else
                                            {
                                                if (b == pline.NumberOfVertices - 1)
                                                {
                                                    asm.Add(x16.ToString("0.000"));
                                                    asm.Add(x17.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    asm.Add(pline.GetPoint3dAt(b + 1).X.ToString("0.000"));
                                                    asm.Add(pline.GetPoint3dAt(b + 1).Y.ToString("0.000"));
                                                }
                                                asm.Add(pline.GetPoint3dAt(b).X.ToString("0.000"));
                                                asm.Add(pline.GetPoint3dAt(b).Y.ToString("0.000"));


                                                asm.Add(arc2.Center.X.ToString("0.000"));
                                                asm.Add(arc2.Center.Y.ToString("0.000"));
                                                asm.Add(anga.ToString("0.000"));
                                                asm.Add(arc2.Radius.ToString("0.000"));
                                                asm.Add(arc2.EndAngle.ToString("0.000"));
                                            }
                                            // x16, x17 keep vertex 0, the target of the closing
                                            // segment when the pass reaches the last vertex.
                                            x16 = pline.GetPoint3dAt(b).X;
                                            x17 = pline.GetPoint3dAt(b).Y;
                                            kkk++;
                                        }
                                        // x9, x10 become the next vertex, where the next
                                        // iteration's segment starts. At the last vertex they are
                                        // set to that vertex itself.
                                        if (b == pline.NumberOfVertices - 1)
                                        {

                                            x9 = pline.GetPoint3dAt(b).X;
                                            x10 = pline.GetPoint3dAt(b).Y;
                                        }
                                        else
                                        {
                                            x9 = pline.GetPoint3dAt(b + 1).X;
                                            x10 = pline.GetPoint3dAt(b + 1).Y;
                                        }

                                    }

                                    kk = 0;


                                    // The labels A at vertex 0 and B at the B point are placed at
                                    // the outline's Z with height 5 and rotation 0, so the
                                    // direction prompt below can refer to them.
                                    using (Itjp.Ijcad.DatabaseServices.ResultBuffer rbe = new Itjp.Ijcad.DatabaseServices.ResultBuffer())
                                    {
                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "text"));

                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Point3d, new Itjp.Ijcad.Geometry.Point3d(x3, y3, polylineZ)));
                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 5));
                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 0));
                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "A"));

                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "text"));

                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Point3d, new Itjp.Ijcad.Geometry.Point3d(pointBX, pointBY, polylineZ)));

                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 5));
                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 0));

                                        rbe.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "B"));

                                        acedCmd(rbe.ResbufObject);
                                    }
                                    // tr is committed only when the polyline was read. For a null
                                    // pline it is disposed in finally without a commit.
                                    tr.Commit();
                                }

                                // acTrans2 covers the direction and start prompts, the recoloring,
                                // the second pass and the writing of this outline. It is committed
                                // only after the next polyline has been picked.
                                Itjp.Ijcad.DatabaseServices.Transaction acTrans2 = acCurDb.TransactionManager.StartTransaction();
                                try
                                {
                                    Itjp.Ijcad.EditorInput.PromptDoubleOptions directionOptions = new Itjp.Ijcad.EditorInput.PromptDoubleOptions("\nｽﾀｰﾄはP点, 加工方向は < (A→B)--1 or (B→A)--2 >:");
                                    // The direction prompt comes after the A and B labels exist,
                                    // so the choice between them can be made on screen.
                                    Itjp.Ijcad.EditorInput.PromptDoubleResult directionResult = ed.GetDouble(directionOptions);
                                    if (directionResult.Status == Itjp.Ijcad.EditorInput.PromptStatus.OK)
                                    {
                                        // t5 is truncated like bb. 1 means A→B and 2 means B→A.
                                        // Any other value ends the command.
                                        t5 = (int)directionResult.Value;
                                        ed.WriteMessage("\n加工方向は {0} です", directionResult.Value);
                                        if (t5 != 1 && t5 != 2)
                                        {
                                            ed.WriteMessage("\n入力値が範囲外です、中断します");
                                            return;
                                        }
                                        // After a valid direction, U is sent once through acedCmd
                                        // as a command, undoing one step in the drawing.
                                        using (Itjp.Ijcad.DatabaseServices.ResultBuffer rbU = new Itjp.Ijcad.DatabaseServices.ResultBuffer())
                                        {
                                            rbU.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "U"));
                                            acedCmd(rbU.ResbufObject);
                                        }
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", directionResult.Status);
                                        return;
                                    }

                                    Itjp.Ijcad.EditorInput.PromptPointOptions pPtOpts2 = new Itjp.Ijcad.EditorInput.PromptPointOptions("\nスタートポイントは: ");
                                    // A cancelled start point returns from the command like the
                                    // other prompts in the loop.
                                    Itjp.Ijcad.EditorInput.PromptPointResult pPtRes2 = ed.GetPoint(pPtOpts2);
                                    if (pPtRes2.Status == Itjp.Ijcad.EditorInput.PromptStatus.OK)
                                    {
                                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}", pPtRes2.Value.X, pPtRes2.Value.Y);
                                        // startPointX, startPointY are the start point, where the rapid move goes
                                        // before cutting.
                                        startPointX = pPtRes2.Value.X;
                                        startPointY = pPtRes2.Value.Y;
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", pPtRes2.Status);
                                        return;
                                    }

                                    // The label S marks the start point at the outline's Z with
                                    // height 5 and rotation 0.
                                    using (Itjp.Ijcad.DatabaseServices.ResultBuffer rbS = new Itjp.Ijcad.DatabaseServices.ResultBuffer())
                                    {
                                        rbS.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "text"));

                                        rbS.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Point3d, new Itjp.Ijcad.Geometry.Point3d(pPtRes2.Value.X, pPtRes2.Value.Y, polylineZ)));
                                        rbS.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 5));
                                        rbS.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Double, 0));
                                        rbS.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)Itjp.Ijcad.DatabaseServices.LispDataType.Text, "S"));

                                        acedCmd(rbS.ResbufObject);
                                    }
                                    // asm is emptied so it ends up holding only the lead-in record
                                    // and this outline's second-pass segment records. Clearing k
                                    // and kkk makes the second pass send vertex 0 through its
                                    // first-vertex branch.
                                    asm.Clear();
                                    k = 0;
                                    kkk = 0;
                                    // The outline is opened in acTrans2, raised to write mode only
                                    // for the change to color index 3, and dropped back to read
                                    // mode. The color stays only if acTrans2 is committed.
                                    acPoly = acTrans2.GetObject(per.ObjectId, Itjp.Ijcad.DatabaseServices.OpenMode.ForRead) as Itjp.Ijcad.DatabaseServices.Polyline;
                                    acPoly.UpgradeOpen();
                                    acPoly.ColorIndex = 3;
                                    acPoly.DowngradeOpen();


                                    if (per.Status == Itjp.Ijcad.EditorInput.PromptStatus.OK)
                                    {


                                        // The lead-in record for A→B has vertex 0 from acPoly as
                                        // its target, and x3, y3 as its start, which the first
                                        // pass also set to vertex 0. Its 9999.999 markers and
                                        // 0.000 flags make the writer emit a single G01 to vertex
                                        // 0, with the compensation prefix because p is 0.
                                        if (t5 == 1)
                                        {
                                            asm2.Add(acPoly.GetPoint3dAt(0).X.ToString("0.000"));
                                            asm2.Add(acPoly.GetPoint3dAt(0).Y.ToString("0.000"));
                                            asm2.Add(x3.ToString("0.000"));
                                            asm2.Add(y3.ToString("0.000"));
                                            asm2.Add("9999.999");
                                            asm2.Add("9999.999");

                                            asm2.Add("0.000");
                                            asm2.Add("0.000");
                                            asm2.Add("0.000");
                                        }
                                        else
                                        {
                                            // For B→A the lead-in is stored with its nine fields
                                            // already in reversed order, because only the segment
                                            // records are reversed later. Parsed with the B→A
                                            // mapping and then exchanged, it still yields a G01 to
                                            // vertex 0.
                                            asm2.Add("0.000");
                                            asm2.Add("0.000");
                                            asm2.Add("0.000");
                                            asm2.Add("9999.999");
                                            asm2.Add("9999.999");

                                            asm2.Add(acPoly.GetPoint3dAt(0).Y.ToString("0.000"));
                                            asm2.Add(acPoly.GetPoint3dAt(0).X.ToString("0.000"));
                                            asm2.Add(y3.ToString("0.000"));
                                            asm2.Add(x3.ToString("0.000"));
                                        }
                                        // asm now starts with the lead-in. asm2 is cleared so it
                                        // can collect the segment records of the second pass.
                                        asm.AddRange(asm2);

                                        asm2.Clear();


                                        // The second pass repeats the first pass's per-vertex
                                        // logic on acPoly and writes into asm2. Its records are
                                        // the ones the writer loop parses.
                                        for (int i = 0; i <= acPoly.NumberOfVertices - 1; i++) {
                                            var segType = acPoly.GetSegmentType(i);

                                            if (kkk != 0)
                                            {
                                                var arc = acPoly.GetArcSegmentAt(i);

                                                pt0 = Polar2Points(new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y), 0, 10);

                                                var pt00 = new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y);
                                                var apu = pt00.GetVectorTo(pt0);
                                                var pt1 = new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y);


                                                var ad1 = pt1.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(x9, x10));
                                                Itjp.Ijcad.Geometry.Vector2d ad2;
                                                if (i == acPoly.NumberOfVertices - 1)
                                                {
                                                    var pt2 = new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y);
                                                    ad2 = pt2.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(x16, x17));
                                                }
                                                else
                                                {
                                                    var pt1t = new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y);
                                                    ad2 = (pt1t.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(acPoly.GetPoint3dAt(i + 1).X, acPoly.GetPoint3dAt(i + 1).Y)));
                                                }

                                                // The same GetAngleTo and Y-offset rules as in the
                                                // first pass produce anga here.
                                                anga = (apu.GetAngleTo(ad1));
                                                angb = (apu.GetAngleTo(ad2));
                                                x18 = (x9 - arc.Center.X);
                                                x19 = (x10 - arc.Center.Y);
                                                if (x19 <= 0)
                                                {
                                                    anga = 6.28318 - anga;
                                                    angb = 6.28318 - angb;
                                                }
                                                if (x19 > 0 && anga > 3.14159)
                                                {
                                                    anga = 6.28318 - anga;
                                                    angb = 6.28318 - angb;
                                                }

                                                Itjp.Ijcad.Geometry.Point2d arcEndPoint = (Polar2Points(new Itjp.Ijcad.Geometry.Point2d(arc.Center.X, arc.Center.Y), anga + arc.EndAngle, arc.Radius));
                                                if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                                {
                                                    if (i == acPoly.NumberOfVertices - 1)
                                                    {
                                                        asm2.Add(x16.ToString("0.000"));
                                                        asm2.Add(x17.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        asm2.Add(acPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        asm2.Add(acPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }
                                                    asm2.Add(acPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                    asm2.Add(acPoly.GetPoint3dAt(i).Y.ToString("0.000"));


                                                    asm2.Add("9999.999");
                                                    asm2.Add("9999.999");

                                                    if (i == acPoly.NumberOfVertices - 1)
                                                    {
                                                        asm2.Add("0.001");
                                                        asm2.Add("0.001");
                                                        asm2.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        asm2.Add("0.000");
                                                        asm2.Add("0.000");
                                                        asm2.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    if (i == acPoly.NumberOfVertices - 1)
                                                    {
                                                        asm2.Add(x16.ToString("0.000"));
                                                        asm2.Add(x17.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        asm2.Add(acPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        asm2.Add(acPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }

                                                    asm2.Add(acPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                    asm2.Add(acPoly.GetPoint3dAt(i).Y.ToString("0.000"));


                                                    asm2.Add(arc.Center.X.ToString("0.000"));
                                                    asm2.Add(arc.Center.Y.ToString("0.000"));
                                                    // Six decimals keep angle rounding small. At three
                                                    // decimals an angle could be off by up to 0.0005
                                                    // radian, which moves pt0 by 0.05 on a radius of
                                                    // 100, half of the 0.1 tolerance used to choose G02
                                                    // or G03. At six decimals the same shift is 0.00005.
                                                    asm2.Add(anga.ToString("0.000000"));
                                                    asm2.Add(arc.Radius.ToString("0.000"));
                                                    asm2.Add(arc.EndAngle.ToString("0.000000"));
                                                }

                                            }

                                            // Vertex 0 of this pass always comes here, since kkk
                                            // was cleared just before the loop.
                                            if (kkk == 0)
                                            {
                                                var arc1 = acPoly.GetArcSegmentAt(i);
                                                pt0 = Polar2Points(new Itjp.Ijcad.Geometry.Point2d(arc1.Center.X, arc1.Center.Y), 0, 10);
                                                var cgp = new Itjp.Ijcad.Geometry.Point2d(arc1.Center.X, arc1.Center.Y);
                                                var apu = cgp.GetVectorTo(pt0);
                                                var cpgj = new Itjp.Ijcad.Geometry.Point2d(arc1.Center.X, arc1.Center.Y);
                                                var ad11 = (cpgj.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(acPoly.GetPoint3dAt(i).X, acPoly.GetPoint3dAt(i).Y)));
                                                Itjp.Ijcad.Geometry.Vector2d ad21 = ad11;
                                                if (i == acPoly.NumberOfVertices - 1)
                                                {
                                                    ad21 = (cpgj.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(x16, x17)));
                                                }
                                                else
                                                {
                                                    ad21 = (cpgj.GetVectorTo(new Itjp.Ijcad.Geometry.Point2d(acPoly.GetPoint3dAt(i + 1).X, acPoly.GetPoint3dAt(i + 1).Y)));
                                                }

                                                anga = (apu.GetAngleTo(ad11));
                                                angb = (apu.GetAngleTo(ad21));
                                                x18 = (acPoly.GetPoint3dAt(i).X - arc1.Center.X);
                                                x19 = (acPoly.GetPoint3dAt(i).Y - arc1.Center.Y);
                                                if (x19 <= 0)
                                                {
                                                    anga = 6.28318 - anga;
                                                    angb = 6.28318 - angb;
                                                }
                                                if (x19 > 0 && anga > 3.14159)
                                                {
                                                    anga = 6.28318 - anga;
                                                    angb = 6.28318 - angb;
                                                }

                                                Itjp.Ijcad.Geometry.Point2d arcEndPoint = (Polar2Points(new Itjp.Ijcad.Geometry.Point2d(arc1.Center.X, arc1.Center.Y), anga + arc1.EndAngle, arc1.Radius));
                                                if (arc1.Radius == 1 && arc1.Center.X == 0 && arc1.Center.Y == 0)
                                                {
                                                    if (i == acPoly.NumberOfVertices - 1)
                                                    {
                                                        asm2.Add(x16.ToString("0.000"));
                                                        asm2.Add(x17.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        asm2.Add(acPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        asm2.Add(acPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }
                                                    asm2.Add(acPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                    asm2.Add(acPoly.GetPoint3dAt(i).Y.ToString("0.000"));


                                                    asm2.Add("9999.999");
                                                    asm2.Add("9999.999");

                                                    if (i == acPoly.NumberOfVertices - 1)
                                                    {
                                                        asm2.Add("0.001");
                                                        asm2.Add("0.001");
                                                        asm2.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        asm2.Add("0.000");
                                                        asm2.Add("0.000");
                                                        asm2.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    if (i == acPoly.NumberOfVertices - 1)
                                                    {
                                                        asm2.Add(x16.ToString("0.000"));
                                                        asm2.Add(x17.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        asm2.Add(acPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        asm2.Add(acPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }
                                                    asm2.Add(acPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                    asm2.Add(acPoly.GetPoint3dAt(i).Y.ToString("0.000"));


                                                    asm2.Add(arc1.Center.X.ToString("0.000"));
                                                    asm2.Add(arc1.Center.Y.ToString("0.000"));
                                                    asm2.Add(anga.ToString("0.000000"));
                                                    asm2.Add(arc1.Radius.ToString("0.000"));
                                                    asm2.Add(arc1.EndAngle.ToString("0.000000"));
                                                }
                                                // x16, x17 now hold this outline's vertex 0, so the
                                                // closing record built at the last vertex targets
                                                // it.
                                                x16 = acPoly.GetPoint3dAt(i).X;
                                                x17 = acPoly.GetPoint3dAt(i).Y;
                                                kkk++;
                                            }
                                            if (i == acPoly.NumberOfVertices - 1)
                                            {

                                                x9 = acPoly.GetPoint3dAt(i).X;
                                                x10 = acPoly.GetPoint3dAt(i).Y;
                                            }
                                            else
                                            {
                                                x9 = acPoly.GetPoint3dAt(i + 1).X;
                                                x10 = acPoly.GetPoint3dAt(i + 1).Y;
                                            }
                                            // x3, y3 follow the current vertex and hold the last
                                            // vertex after the loop. The next outline's first pass
                                            // sets them again from its vertex 0.
                                            x3 = acPoly.GetPoint3dAt(i).X;
                                            y3 = acPoly.GetPoint3dAt(i).Y;

                                        }

                                        kk = 0;
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nポリラインではありません");
                                        return;
                                    }


                                    // Reversing the whole field list puts the records in reverse
                                    // order and also reverses the fields inside each one. For
                                    // vertices 0 to 3, A→B cuts 0, 1, 2, 3, 0. B→A, after the
                                    // lead-in to 0, reads the closing record first and cuts 0, 3,
                                    // 2, 1, 0.
                                    if (t5 == 2)
                                    {
                                        asm2.Reverse();
                                    }

                                    // asm becomes the lead-in followed by the segment records, in
                                    // the order they will be written.
                                    asm.AddRange(asm2);
                                    asm2.Clear();

                                    kk = 0;
                                    asm2.Clear();
                                    // asm2 now holds the whole record list: lead-in first, then
                                    // the segments. fieldTotal receives its length; fieldTotal is never reset, so it
                                    // keeps counting across polylines in one file.
                                    asm2.AddRange(asm);
                                    foreach (string bse in asm2)
                                    {
                                        fieldTotal++;
                                    }


                                    if (headerWritten == 0)
                                    {
                                        // headerWritten makes the program header appear only once per output
                                        // file, however many polylines are processed.
                                        sw.WriteLine("%");
                                        sw.WriteLine("G90");
                                        sw.WriteLine("G92X0.Y0.");
                                        sw.WriteLine("G00X0.Y0.");
                                        headerWritten = 1;
                                    }

                                    // The rapid move to the start point is written for every
                                    // outline, after the header on the first one. A start at (105,
                                    // 3) with the origin at (100, 0) gives G00X5.000Y3.000.
                                    sw.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}", startPointX - slpo.X, startPointY - slpo.Y);
                                    //start
                                    ed.WriteMessage("\nﾜｲﾔｶｯﾄ先頭条件を選択");
                                    // The lines of the chosen head file are copied unchanged,
                                    // right after the rapid move.
                                    Itjp.Ijcad.EditorInput.PromptFileNameResult headFileResult = ed.GetFileNameForOpen("ﾜｲﾔｶｯﾄ先頭条件を選択");
                                    if (headFileResult.Status == Itjp.Ijcad.EditorInput.PromptStatus.OK)
                                    {

                                        // A path that does not exist is skipped without a message,
                                        // so this outline gets no head lines.
                                        if (File.Exists(headFileResult.StringResult))
                                        {
                                            // The reader is closed by its using block before any
                                            // move of this outline is written.
                                            using (StreamReader streamReader2 = new StreamReader(headFileResult.StringResult))
                                            {
                                                string lineHjo2;
                                                while ((lineHjo2 = streamReader2.ReadLine()) != null)
                                                {
                                                    sw.WriteLine(lineHjo2);
                                                }
                                            }


                                        }
                                    }
                                    else
                                    {
                                        // A cancelled head-file prompt only reports its status,
                                        // and the outline is still written.
                                        ed.WriteMessage("\nステータス {0}", headFileResult.Status);
                                    }


                                    Itjp.Ijcad.EditorInput.PromptDoubleOptions loopOptions = new Itjp.Ijcad.EditorInput.PromptDoubleOptions("\nループ処理< Yes--１, No--2 >:");
                                    t = 1;
                                    x9 = 999;
                                    x10 = 999;
                                    // Setting p to 0 makes this outline's first G01, the lead-in,
                                    // carry the G40, G41 or G42 prefix.
                                    p = 0;
                                    if (t == 2)
                                    {
                                        kk = 0;
                                    }
                                    if (t == 1 && kk == 1)
                                    {
                                        kk = 2;
                                    }
                                    if (t == 1 && kk == 3)
                                    {
                                        kk = 2;
                                    }

                                    p = 0;
                                    ed.WriteMessage("\nNCデータ作成中です。お待ちください。");
                                    // The loop walks the fields in order and uses m5 to route each
                                    // one to its slot; a program line is written only when the
                                    // ninth field arrives. For A→B, the record 10.000, 0.000,
                                    // 0.000, 0.000, 9999.999, 9999.999, 0.000, 0.000, 0.000 leaves
                                    // x15 = 10, x14 = 0, x7 = x8 = 0, x2 = x4 = 9999.999 and x5 =
                                    // x6 = x12 = 0: a straight move to (10, 0).
                                    foreach (string bse in asm2)
                                    {
                                        fieldCount++;
                                        if (m5 == 0)
                                        {
                                            // For A→B, field 0 is the target X. For B→A the list
                                            // is reversed, so field 0 is the record's end angle.
                                            if (t5 == 1)
                                            {
                                                // The round trip through ToString and double.Parse
                                                // gives back the three- or six-decimal value, so the
                                                // 9999.999 and 0.001 markers compare equal to the
                                                // literals tested below.
                                                x15 = double.Parse(bse);
                                            }
                                            else
                                            {
                                                x12 = double.Parse(bse);
                                            }

                                            m5 = 1;
                                        }
                                        else
                                        {
                                            if (m5 == 1)
                                            {
                                                if (t5 == 1)
                                                {
                                                    x14 = double.Parse(bse);
                                                }
                                                else
                                                {
                                                    x6 = double.Parse(bse);
                                                }

                                                m5 = 2;
                                            }
                                            else
                                            {
                                                if (m5 == 2)
                                                {
                                                    if (t5 == 1)
                                                    {
                                                        x7 = double.Parse(bse);
                                                    }
                                                    else
                                                    {
                                                        x5 = double.Parse(bse);
                                                    }

                                                    m5 = 3;
                                                }
                                                else
                                                {
                                                    if (m5 == 3)
                                                    {
                                                        if (t5 == 1)
                                                        {
                                                            x8 = double.Parse(bse);
                                                        }
                                                        else
                                                        {
                                                            x4 = double.Parse(bse);
                                                        }

                                                        m5 = 4;
                                                    }
                                                    else
                                                    {
                                                        // Field 4 is the center X in both directions. It
                                                        // sits in the middle of the nine fields, so
                                                        // reversing a record does not move it.
                                                        if (m5 == 4)
                                                        {
                                                            if (t5 == 1)
                                                            {
                                                                x2 = double.Parse(bse);
                                                            }
                                                            else
                                                            {
                                                                x2 = double.Parse(bse);
                                                            }

                                                            m5 = 5;
                                                        }
                                                        else
                                                        {
                                                            if (m5 == 5)
                                                            {
                                                                if (t5 == 1)
                                                                {
                                                                    x4 = double.Parse(bse);
                                                                }
                                                                else
                                                                {
                                                                    x8 = double.Parse(bse);
                                                                }

                                                                m5 = 6;
                                                            }
                                                            else
                                                            {
                                                                if (m5 == 6)
                                                                {
                                                                    if (t5 == 1)
                                                                    {
                                                                        x5 = double.Parse(bse);
                                                                    }
                                                                    else
                                                                    {
                                                                        x7 = double.Parse(bse);
                                                                    }

                                                                    m5 = 7;
                                                                }
                                                                else
                                                                {
                                                                    if (m5 == 7)
                                                                    {
                                                                        if (t5 == 1)
                                                                        {
                                                                            x6 = double.Parse(bse);
                                                                        }
                                                                        else
                                                                        {
                                                                            x14 = double.Parse(bse);
                                                                        }

                                                                        m5 = 8;
                                                                    }
                                                                    else
                                                                    {
                                                                        if (m5 == 8)
                                                                        {
                                                                            if (t5 == 1)
                                                                            {
                                                                                x12 = double.Parse(bse);
                                                                            }
                                                                            else
                                                                            {
                                                                                x15 = double.Parse(bse);
                                                                            }

                                                                            // The ninth field completes the record, and m5
                                                                            // returns to 0 for the next one.
                                                                            m5 = 0;
                                                                            if (t == 1 && kk == 2)
                                                                            {
                                                                                kk = 3;
                                                                            }

                                                                            // For B→A the parsed start and target are exchanged,
                                                                            // with x9, x10 as temporaries, because the reversed
                                                                            // list runs each segment backwards. The start
                                                                            // becomes the original end vertex, and the target
                                                                            // the original start vertex.
                                                                            if (t5 == 2)
                                                                            {
                                                                                x9 = x7;
                                                                                x10 = x8;
                                                                                x7 = x15;
                                                                                x8 = x14;
                                                                                x15 = x9;
                                                                                x14 = x10;
                                                                            }
                                                                            else
                                                                            {
                                                                                // For A→B, x9, x10 just take a copy of the target.
                                                                                x9 = x15;
                                                                                x10 = x14;
                                                                            }

                                                                            // M01 (optional stop) is written just before the
                                                                            // second-to-last record's move. Example: with 36 fields in
                                                                            // total, it fires at fieldCount == 27, after the
                                                                            // third of four records is parsed. Because fieldTotal and
                                                                            // fieldCount both carry over from polyline to polyline, the
                                                                            // test stays aligned for later outlines only while
                                                                            // both counts grow in step.
                                                                            if (fieldTotal - 9 == fieldCount)
                                                                            {
                                                                                sw.WriteLine("M01");
                                                                            }

                                                                            // Both center fields equal 9999.999 only in straight
                                                                            // records. So this branch writes G01 lines, and the
                                                                            // else branch writes arcs.
                                                                            if (x2 == 9999.999 && x4 == 9999.999)
                                                                            {
                                                                                // All three trailing fields at 0.001 mark the
                                                                                // closing segment from the last vertex back to
                                                                                // vertex 0.
                                                                                if (x5 == 0.001 && x6 == 0.001 && x12 == 0.001)
                                                                                {
                                                                                    if (t5 == 1)
                                                                                    {
                                                                                        // When A→B, the closing line is written whenever t
                                                                                        // is 1, also when its target is 0,0.
                                                                                        if (t != 1)
                                                                                        {

                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (t == 1)
                                                                                            {
                                                                                                // With A→B, the closing record's target is vertex 0,
                                                                                                // so this line returns the wire to the point where
                                                                                                // the lead-in entered the outline.
                                                                                                if (p == 1)
                                                                                                {
                                                                                                    sw.WriteLine("G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (bb == 0)
                                                                                                    {
                                                                                                        sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                    }
                                                                                                    if (bb == 1)
                                                                                                    {
                                                                                                        sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                    }
                                                                                                    if (bb == 2)
                                                                                                    {
                                                                                                        sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                    }

                                                                                                    p = 1;
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // With B→A, the closing record's target after the
                                                                                        // exchange is the last vertex. Only when that vertex
                                                                                        // is exactly 0,0 in drawing coordinates is a single
                                                                                        // move written.
                                                                                        if (x15 == 0 && x14 == 0)
                                                                                        {
                                                                                            if (p == 1)
                                                                                            {
                                                                                                sw.WriteLine("G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                if (bb == 0)
                                                                                                {
                                                                                                    sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                }
                                                                                                if (bb == 1)
                                                                                                {
                                                                                                    sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                }
                                                                                                if (bb == 2)
                                                                                                {
                                                                                                    sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                }
                                                                                                p = 1;
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            if (t == 2)
                                                                                            {
                                                                                                if (p == 1)
                                                                                                {
                                                                                                    sw.WriteLine("G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (bb == 0)
                                                                                                    {
                                                                                                        sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                    }
                                                                                                    if (bb == 1)
                                                                                                    {
                                                                                                        sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                    }
                                                                                                    if (bb == 2)
                                                                                                    {
                                                                                                        sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                                    }
                                                                                                    p = 1;
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // Here the exchanged start x7, x8 is vertex 0 and
                                                                                                // the target x15, x14 is the last vertex. So the
                                                                                                // wire is sent to vertex 0 first, then along the
                                                                                                // closing segment to the last vertex.
                                                                                                if (p == 1)
                                                                                                {
                                                                                                    sw.WriteLine("G01X{0:0.000}Y{1:0.000}", x7 - slpo.X, x8 - slpo.Y);
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    if (bb == 0)
                                                                                                    {
                                                                                                        sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", x7 - slpo.X, x8 - slpo.Y);
                                                                                                    }
                                                                                                    if (bb == 1)
                                                                                                    {
                                                                                                        sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", x7 - slpo.X, x8 - slpo.Y);
                                                                                                    }
                                                                                                    if (bb == 2)
                                                                                                    {
                                                                                                        sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", x7 - slpo.X, x8 - slpo.Y);
                                                                                                    }
                                                                                                    p = 1;
                                                                                                }
                                                                                                // This line carries no G code and relies on G01,
                                                                                                // written just above, staying in effect, since
                                                                                                // motion modes in G-code are modal.
                                                                                                sw.WriteLine("X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // An ordinary straight record gives a plain G01 to
                                                                                    // the target, or the prefixed form while p is still
                                                                                    // 0, which is the case for the lead-in. With the
                                                                                    // origin at 0,0 and bb = 1, a lead-in target of (10,
                                                                                    // 0) gives G41G01X10.000Y0.000.
                                                                                    if (p == 1)
                                                                                    {
                                                                                        sw.WriteLine("G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        if (bb == 0)
                                                                                        {
                                                                                            sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                        }
                                                                                        if (bb == 1)
                                                                                        {
                                                                                            sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                        }
                                                                                        if (bb == 2)
                                                                                        {
                                                                                            sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", x15 - slpo.X, x14 - slpo.Y);
                                                                                        }

                                                                                        // From here on, this outline's straight moves are
                                                                                        // written without a compensation code.
                                                                                        p = 1;
                                                                                    }
                                                                                }

                                                                                x9 = x15;
                                                                                x10 = x14;
                                                                            }
                                                                            else
                                                                            {
                                                                                // pt0 and pt1 are the points Polar2Points returns
                                                                                // around the center x2, x4 at radius x6, for the
                                                                                // angles start + end and start − end. The direction
                                                                                // tests compare the move's endpoints with them.
                                                                                pt0 = Polar2Points(new Itjp.Ijcad.Geometry.Point2d(x2, x4), x5 + x12, x6);
                                                                                var pt1 = Polar2Points(new Itjp.Ijcad.Geometry.Point2d(x2, x4), x5 - x12, x6);
                                                                                if (t5 == 1)
                                                                                {
                                                                                    // Each coordinate must lie strictly within 0.1 of
                                                                                    // pt0: a target X of 10.05 against pt0.X = 10.0
                                                                                    // passes, and 10.1 does not. A pass writes G03
                                                                                    // (counterclockwise in standard G-code), otherwise
                                                                                    // G02 (clockwise).
                                                                                    if (x15 > (pt0.X - 0.1) && x15 < (pt0.X + 0.1) && x14 > (pt0.Y - 0.1) && x14 < (pt0.Y + 0.1))
                                                                                    {
                                                                                        sw.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", x15 - slpo.X, x14 - slpo.Y, x2 - x7, x4 - x8);
                                                                                        x9 = x15;
                                                                                        x10 = x14;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        sw.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", x15 - slpo.X, x14 - slpo.Y, x2 - x7, x4 - x8);
                                                                                        x9 = x15;
                                                                                        x10 = x14;
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // For B→A the test checks the exchanged start x7,
                                                                                    // x8, the original end vertex, against pt1, instead
                                                                                    // of the target against pt0.
                                                                                    if (x7 > (pt1.X - 0.1) && x7 < (pt1.X + 0.1) && x8 > (pt1.Y - 0.1) && x8 < (pt1.Y + 0.1))
                                                                                    {
                                                                                        sw.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", x15 - slpo.X, x14 - slpo.Y, x2 - x7, x4 - x8);
                                                                                        x9 = x15;
                                                                                        x10 = x14;
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        sw.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", x15 - slpo.X, x14 - slpo.Y, x2 - x7, x4 - x8);
                                                                                        x9 = x15;
                                                                                        x10 = x14;
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // G40 cancels cutter compensation after each outline's moves,
                                    // before its tail lines.
                                    sw.WriteLine("G40");
                                    //end
                                    ed.WriteMessage("\nﾜｲﾔｶｯﾄ終了条件を選択");
                                    // The tail file is chosen and copied for every outline, in the
                                    // same way as the head file.
                                    Itjp.Ijcad.EditorInput.PromptFileNameResult tailFileResult = ed.GetFileNameForOpen("ﾜｲﾔｶｯﾄ終了条件を選択");
                                    if (tailFileResult.Status == Itjp.Ijcad.EditorInput.PromptStatus.OK)
                                    {

                                        if (File.Exists(tailFileResult.StringResult))
                                        {
                                            using (StreamReader streamReader3 = new StreamReader(tailFileResult.StringResult))
                                            {
                                                string lineHjo;
                                                while ((lineHjo = streamReader3.ReadLine()) != null)
                                                {
                                                    sw.WriteLine(lineHjo);
                                                }
                                            }


                                        }
                                    }
                                    else
                                    {
                                        // A cancelled tail-file prompt only reports its status,
                                        // and the loop still goes on to the next pick.
                                        ed.WriteMessage("\nステータス {0}", tailFileResult.Status);
                                    }


                                    Itjp.Ijcad.EditorInput.PromptEntityOptions peo = new Itjp.Ijcad.EditorInput.PromptEntityOptions("\nポリラインを選択:");
                                    peo.SetRejectMessage("\nポリラインではありません");
                                    peo.AddAllowedClass(typeof(Itjp.Ijcad.DatabaseServices.Polyline), true);

                                    // This pick decides whether the outer loop runs again.
                                    // Anything other than an LWPOLYLINE, or a cancelled pick,
                                    // ends the program file.
                                    per = ed.GetEntity(peo);

                                    // Committing here keeps the color change made on acPoly;
                                    // disposing the transaction without a commit would abort it.
                                    acTrans2.Commit();

                                    // asm2 is emptied so the next outline's second pass starts
                                    // with no records. asm is cleared at the matching point of the
                                    // next iteration.
                                    asm2.Clear();
                                }
                                finally
                                {
                                    if (acTrans2 != null) acTrans2.Dispose();
                                }
                            }
                            finally
                            {
                                if (tr != null) tr.Dispose();
                            }
                        }
                        // Returns from inside the loop, such as a cancelled start point or an
                        // out-of-range direction, never reach these two lines.
                        sw.WriteLine("M02");
                        sw.WriteLine("%");
                        sw.Close();
                    }

                }


                // These messages also appear after a cancelled output-file prompt, because they
                // sit outside the block that writes the file.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-WED");
                ed.WriteMessage("\n終了します");
            }
            else
            {
                // Outside the allowed months the command shows this box and returns without asking
                // for anything.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
                return;
            }
        }

    }
}
