/*
 * Runs the NC-POK command, which turns one or more picked lightweight polylines into an NC program
 * that pockets each loop. It cuts a series of offsets of the loop at stepped depths. It first
 * checks the current year and month, then asks for the origin, output file, feed, spindle speed,
 * heights, depth step, coordinate-setting point, offset spacing and cutter compensation, shows
 * them in Form5 and writes a .txt summary. For each polyline it marks an approach point and a
 * start point, samples how far the start point lies from the contour, and offsets the contour
 * toward it repeatedly, storing every offset's segments as nine-string records. Those records are
 * replayed once per depth pass as G00/G01/G02/G03 moves relative to the origin, all into one NC
 * file with a header written once and an M05/M09/M30 footer after the last polyline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GrxCAD.Runtime;
using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GrxCAD.EditorInput;
using GrxCAD.Geometry;


namespace selrenex
{
    public partial class CuttingPathPlugin : Form1
    {       
       
        //ポリラインを選択し、アプローチポイントを指定しよう
        
        
        [CommandMethod("NC-POK")]
        public void GenerateLoopPocket()
        {

            // f5 carries every prompted value as text. Each answer is stored in one of its
            // testData fields, and after f5 is shown the values are parsed back from those fields,
            // so the numbers used for cutting are whatever f5 holds when it closes with OK.
            // overwriteDialog is only shown when the chosen NC file already exists.
            Form5 f5 = new Form5();
            Form6 overwriteDialog = new Form6();


           
            // Working state shared by the whole command. During NC emission X1/Y1 hold the target
            // of the current move, X2/Y2 its start and X7/Y7 the arc centre or the straight-record
            // marker. In direction 1, x4, y4 and x5 receive the record's X5 angle, radius and end
            // angle, or the marker values. X3/Y3 carry the last position from one offset to the
            // next, y3 the sampled start-point distance, Z2 the current offset distance and Z3 the
            // current cutting height.
            double X1 = 0, Y1 = 0, X2 = 0, Y2 = 0, Z2, Z3, X3 = 0, Y3 = 0, X4 = 0, Y4 = 0, X5 = 0, X6 = 0, X7 = 0, Y7 = 0, z3 = 0;
            // t2 is the cutting direction, 1 for A→B and 2 for B→A. headerWritten turns 1 once the
            // NC header has been written and stays 1 for the rest of the command, so later
            // polylines get no second header.
            int t2 = 0, headerWritten = 0, pointCount = 0;
            Polyline pl1;
            // x1/y1 and x2/y2 are reused for several jobs. In the vertex loops x1/y1 hold the
            // vertex after the current one and x2/y2 the vertex taken while s3 is zero, which
            // becomes the end of the last segment. During NC emission x1/y1 hold the last target
            // and serve as swap space for direction 2.
            double x1 = 0, y1 = 0, x2 = 0, y2 = 0, y3 = 0, x4 = 0, y4 = 0, x5 = 0;
            // s2 makes the first vertex loop capture the A and B label points only once. s3 is
            // zero only until the first vertex has gone through the branch that sets x2/y2. s4
            // lets the offset distance be clamped to a small positive value just once per
            // polyline.
            int s1 = 0, s2 = 0, s3 = 0, s4 = 0;
            Point3d p3, p4;

            // Every prompt, command string and transaction below works on the active drawing and
            // its editor.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database Database = doc.Database;
            Editor ed = doc.Editor;

            //ループ形状の自動堀込加工プログラム

            List<string> L1 = new List<string>();
            // L1 collects the nine-string move records for the current polyline. L2 is scratch
            // space for one offset's vertex records; once all offsets are built, L2 is refilled
            // from L1 and replayed for each depth pass.
            List<string> L2 = new List<string>();

            // DateTime型を宣言
            DateTime dt1 = DateTime.Now;

            // Only the year and month are compared; the day and the time of day play no part.
            int year = dt1.Year;
            int month = dt1.Month;
            // t5 becomes 1 only for two fixed year-and-month pairs. Any other date leaves it at 0,
            // so the whole command is skipped and the message box at the end is shown instead.
            int t5 = 0;

            if (year == 2025 && month == 1 && t5 == 0)
            {
                t5 = 1;
            }
            if (year == 2025 && month == 2 && t5 == 0)
            {
                t5 = 1;
            }

            if (t5 == 1)
            {

                // This transaction covers only the origin prompt and its label. It is committed
                // when a point is given; if the prompt fails, the method returns and the
                // transaction is disposed without Commit.
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    ed.WriteMessage("\nループ形状の自動堀込加工プログラム");
                    PromptPointOptions ppo1 = new PromptPointOptions("\n原点ポイント: ");
                    PromptPointResult ppr1 = ed.GetPoint(ppo1);
                    if (ppr1.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\nX{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", ppr1.Value.X, ppr1.Value.Y, ppr1.Value.Z);
                        {
                            // The command string first sets OSNAP to none, so later command points
                            // land exactly where they are given. It then runs TEXT to place an O
                            // of height 5 and rotation 0 at the origin, which shows the origin in
                            // the drawing.
                            using (ResultBuffer rb = new ResultBuffer())
                            {
                                rb.Add(new TypedValue((int)LispDataType.Text, "osnap"));
                                rb.Add(new TypedValue((int)LispDataType.Text, "none"));
                                rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ppr1.Value.X, ppr1.Value.Y)));
                                rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                rb.Add(new TypedValue((int)LispDataType.Text, "O"));
                                acedCmd(rb.ResbufObject);
                            }
                            // p3 is the reference for every coordinate written out. The summary,
                            // the G92/G00 header and each X/Y word subtract p3.X and p3.Y, so a
                            // point at (110, 40) with p3 at (100, 40) is written as X10.000Y0.000.
                            p3 = ppr1.Value;

                        }
                        tr.Commit();
                    }
                    else
                    {
                        // A cancelled origin prompt ends the command before anything is drawn or
                        // written.
                        ed.WriteMessage("\nステータス {0}", ppr1.Status);
                        return;
                    }
                }

                // 選択をクリア
                SelectionFilter flt = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") });
                {
                     
                    // Every POINT entity in the whole drawing is erased before work starts. Later
                    // the start-point distance is taken as a minimum over all POINT entities, so
                    // any points left over would enter that minimum.
                    PromptSelectionResult selRes3 = ed.SelectAll(flt);
                    if (selRes3.Status == PromptStatus.OK)
                    {
                        ObjectIdCollection ids = new ObjectIdCollection(selRes3.Value.GetObjectIds());
                        using (Transaction tr = doc.TransactionManager.StartTransaction())
                        {
                            foreach (ObjectId id in ids)
                            {
                                // Each point is opened for write and erased, and the Commit after
                                // the loop makes the erasures stick. If SelectAll finds no points,
                                // its status is not OK and this block is skipped.
                                using (Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity)
                                {
                                    Point3dCollection pts = new Point3dCollection();
                                    ent.GetStretchPoints(pts);
                                    tr.GetObject(id, OpenMode.ForWrite).Erase();
                                }
                            }
                            tr.Commit();
                        }
                    }
                    ed.SelectImplied();
                    {


                        // The open-file dialog only supplies a path. That path is later
                        // overwritten as the NC file and also serves as the base of the summary
                        // file name.
                        PromptFileNameResult ress1 = ed.GetFileNameForOpen("NCデータ作成ファイルを記入");
                        ed.WriteMessage("\nﾌｧｲﾙ名： {0}", ress1.StringResult);
                        // overwriteDialog gets the path before it can be shown, so the
                        // confirmation can refer to the file about to be replaced.
                        overwriteDialog.testData111 = ress1.StringResult;
                        // If the NC file already exists, overwriteDialog asks for confirmation, and Cancel ends
                        // the command without writing anything. The order of the && keeps the
                        // dialog from appearing for a file that does not exist.
                        if (File.Exists(ress1.StringResult) && Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
                        {

                            ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                        }
                        else
                        {


                            // A cancelled file prompt skips every step below and falls through to
                            // the closing messages.
                            if (ress1.Status == PromptStatus.OK)
                            {
                                ed.WriteMessage("\n結果は {0} です", ress1.StringResult);
                                // The summary name is the NC path with .txt appended, so part.nc
                                // gives part.nc.txt next to it.
                                string summaryPath = ress1.StringResult + ".txt";

                                // Feed and spindle speed are asked as whole numbers but stored
                                // with three decimals, so 1200 becomes "1200.000". They are parsed
                                // back as doubles after f5 and written to the header with no
                                // decimals.
                                PromptIntegerOptions opts3 = new PromptIntegerOptions("\n工具送り速度は:");
                                PromptIntegerResult res3 = ed.GetInteger(opts3);
                                if (res3.Status == PromptStatus.OK)
                                {
                                    ed.WriteMessage("\n結果は {0} です", res3.Value);
                                    f5.testData1 = res3.Value.ToString("0.000");
                                }
                                else
                                {
                                    // From here on, every prompt ends the whole command on cancel
                                    // or any other non-OK status. Nothing has been written yet at
                                    // that point, so an existing NC file is left unchanged.
                                    ed.WriteMessage("\nステータス {0}", res3.Status);
                                    return;
                                }

                                PromptIntegerOptions opts4 = new PromptIntegerOptions("\n工具回転数は:");
                                PromptIntegerResult res4 = ed.GetInteger(opts4);
                                if (res4.Status == PromptStatus.OK)
                                {
                                    ed.WriteMessage("\n結果は {0} です", res4.Value);
                                    f5.testData2 = res4.Value.ToString("0.000");
                                }
                                else
                                {
                                    ed.WriteMessage("\nステータス {0}", res4.Status);
                                    return;
                                }

                                // The rapid height is used three times: in the G92 line, in the
                                // first G00 move, and in the G00 retract that closes each depth
                                // pass.
                                PromptDoubleOptions opt = new PromptDoubleOptions("\n早送り高さは:");
                                PromptDoubleResult res = ed.GetDouble(opt);
                                {
                                    if (res.Status == PromptStatus.OK)
                                    {
                                        ed.WriteMessage("\n結果は {0} です", res.Value);
                                        f5.testData3 = res.Value.ToString("0.000");
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", res.Status);
                                        return;
                                    }
                                }
                                // The start height is the first cutting height. Each pass's
                                // approach also moves to 5 units above it before plunging, so with
                                // a start height of 0 the approach goes to Z5.000.
                                PromptDoubleOptions optd = new PromptDoubleOptions("\n加工開始高さは:");
                                PromptDoubleResult resd = ed.GetDouble(optd);
                                {
                                    if (resd.Status == PromptStatus.OK)
                                    {

                                        ed.WriteMessage("\n結果は {0} です", resd.Value);
                                        f5.testData4 = resd.Value.ToString("0.000");
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", resd.Status);
                                        return;
                                    }


                                }

                                // The end height is the lowest cutting depth. The depth loop runs
                                // while the current height is at or above it.
                                PromptDoubleOptions opte = new PromptDoubleOptions("\n加工終了高さは:");
                                PromptDoubleResult rese = ed.GetDouble(opte);
                                {
                                    if (rese.Status == PromptStatus.OK)
                                    {

                                        ed.WriteMessage("\n結果は {0} です", rese.Value);
                                        f5.testData5 = rese.Value.ToString("0.000");
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", rese.Status);
                                        return;
                                    }


                                }
                                // The step is added to the height after each pass, so only a
                                // negative value moves the tool down. The sign is checked only
                                // after f5 returns.
                                PromptDoubleOptions optf = new PromptDoubleOptions("\n加工ｽﾃｯﾌﾟは:");
                                PromptDoubleResult resf = ed.GetDouble(optf);
                                {
                                    if (resf.Status == PromptStatus.OK)
                                    {

                                        ed.WriteMessage("\n結果は {0} です", resf.Value);
                                        f5.testData6 = resf.Value.ToString("0.000");
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", resf.Status);
                                        return;
                                    }


                                }
                                // The coordinate-setting point is picked with a dashed rubber band
                                // drawn from the origin. Only its offset from p3 is kept.
                                PromptPointOptions ppo3 = new PromptPointOptions("\n座標系設定ポイント: ");
                                ppo3.BasePoint = p3;
                                ppo3.UseBasePoint = true;
                                ppo3.UseDashedLine = true;

                                PromptPointResult ppr3 = ed.GetPoint(ppo3);
                                {
                                    if (ppr3.Status == PromptStatus.OK)
                                    {
                                        // The echo prints the rapid height in the Z slot, not the
                                        // Z of the picked point.
                                        ed.WriteMessage("\nX{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", ppr3.Value.X, ppr3.Value.Y, res.Value);
                                        // The stored values are differences from the origin, so an
                                        // origin at (100, 50) and a picked point at (130, 80) give
                                        // "30.000" and "30.000". The summary and the G92/G00
                                        // header compute the same differences again from ppr3 and
                                        // p3.
                                        f5.testData7 = (ppr3.Value.X - p3.X).ToString("0.000");
                                        f5.testData8 = (ppr3.Value.Y - p3.Y).ToString("0.000");


                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", ppr3.Status);
                                        return;
                                    }


                                }
                                // Offset spacing is how much closer to the contour each further
                                // offset moves. Only positive values pass the check after f5.
                                PromptDoubleOptions opd = new PromptDoubleOptions("\nｵﾌｾｯﾄ間隔は:");
                                PromptDoubleResult reso = ed.GetDouble(opd);
                                if (reso.Status == PromptStatus.OK)
                                {
                                    f5.testData9 = reso.Value.ToString("0.000");
                                    ed.WriteMessage("\n結果は {0} です", reso.Value);
                                }
                                else
                                {
                                    ed.WriteMessage("\nステータス {0}", reso.Status);
                                    return;
                                }
                                //工具径補正は
                                PromptDoubleOptions optdH = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                                // Compensation is chosen by number: 0 gives G40, 1 gives G41 and 2
                                // gives G42. The chosen code goes on the first feed move of every
                                // depth pass, with D1 added for G41 and G42.
                                PromptDoubleResult resdH = ed.GetDouble(optdH);
                                if (resdH.Status == PromptStatus.OK)
                                {
                                    ed.WriteMessage("\n工具径補正は{0}", resdH.Value);
                                    // This value is written with no fixed format, so it reaches
                                    // Int32.Parse in the form it was typed. It must be 0, 1 or 2;
                                    // any other reply ends the command below.
                                    f5.testData10 = resdH.Value.ToString();
                                }
                                else
                                {
                                    ed.WriteMessage("\nステータス {0}", resdH.Status);
                                    return;
                                }
                                // This check runs before f5 is shown, so f5 never opens with a
                                // compensation choice outside 0 to 2.
                                if (resdH.Value != 0 && resdH.Value != 1 && resdH.Value != 2)
                                {
                                    ed.WriteMessage("\n入力値が範囲外です、中断します");
                                    return;
                                }



                                // Everything below runs only when f5 closes with OK; any other
                                // result skips to the closing messages. Double.Parse uses the
                                // current culture and throws on text that is not a number, which
                                // ends the command with an exception before either file is opened.
                                if (Application.ShowModalDialog(f5) == System.Windows.Forms.DialogResult.OK)
                                {
                                    double feedRate = Double.Parse(f5.testData1);
                                    double spindleSpeed = Double.Parse(f5.testData2);
                                    double rapidHeight = Double.Parse(f5.testData3);
                                    double startHeight = Double.Parse(f5.testData4);
                                    double endHeight = Double.Parse(f5.testData5);
                                    double depthStep = Double.Parse(f5.testData6);
                                    if (depthStep >= 0)
                                    {
                                        ed.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します");
                                        return;
                                    }
                                    double offsetSpacing = Double.Parse(f5.testData9);
                                    if (offsetSpacing <= 0)
                                    {
                                        ed.WriteMessage("\nｵﾌｾｯﾄ間隔はプラスの値を入力してください、中断します");
                                        return;
                                    }
                                    // These parses keep no result. They only throw if the
                                    // coordinate or rapid-height text in f5 is not a number.
                                    Double.Parse(f5.testData7);
                                    Double.Parse(f5.testData8);
                                    Double.Parse(f5.testData3);
                                    // t1 is parsed as an integer. Text such as "1" parses, but a
                                    // value like "1.5" left in f5 would throw here.
                                    int t1 = Int32.Parse(f5.testData10);


                                    // The summary is created or overwritten before any polyline is
                                    // picked, so it exists even if the pick below is cancelled.
                                    StreamWriter sw = new StreamWriter(summaryPath);
                                    sw.WriteLine("NCﾃﾞｰﾀ名=" + ress1.StringResult);
                                    sw.WriteLine("");
                                    sw.WriteLine("工具送り速度=" + feedRate.ToString());
                                    sw.WriteLine("工具回転数=" + spindleSpeed.ToString());
                                    sw.WriteLine("早送り高さ=" + rapidHeight.ToString());
                                    sw.WriteLine("加工開始高さ=" + startHeight.ToString());
                                    sw.WriteLine("加工終了高さ=" + endHeight.ToString());
                                    sw.WriteLine("加工ｽﾃｯﾌﾟ=" + depthStep.ToString());
                                    sw.WriteLine("");
                                    sw.WriteLine("座標系設定 X=" + (ppr3.Value.X - p3.X).ToString("0.000"));
                                    sw.WriteLine("座標系設定 Y=" + (ppr3.Value.Y - p3.Y).ToString("0.000"));
                                    sw.WriteLine("ｵﾌｾｯﾄ間隔=" + offsetSpacing.ToString("0.000"));
                                    
                                    sw.WriteLine("");
                                    // Only 0, 1 and 2 write a compensation line. Any other value
                                    // leaves just the surrounding blank lines.
                                    if (t1 == 0)
                                    {
                                        sw.WriteLine("工具径補正　G40");
                                    }
                                    if (t1 == 1)
                                    {
                                        sw.WriteLine("工具径補正　G41");
                                    }
                                    if (t1 == 2)
                                    {
                                        sw.WriteLine("工具径補正　G42");
                                    }
                                    sw.WriteLine("");
                                    sw.Close();

                                    // Only this first pick is checked before the NC file is
                                    // opened. A cancelled pick or a wrong entity type ends the
                                    // command here and leaves any existing NC file untouched.
                                    PromptEntityOptions o1 = new PromptEntityOptions("\nポリラインを選択:");
                                    PromptEntityResult o3 = ed.GetEntity(o1);
                                    if (o3.Status != PromptStatus.OK)
                                    {
                                        ed.WriteMessage("\nステータス {0}", o3.Status);
                                        return;
                                    }
                                    ed.WriteMessage("\n図形は: {0}", o3.ObjectId.ObjectClass.DxfName);
                                    // The DXF class name is read from the ObjectId without opening
                                    // the entity. LWPOLYLINE is the only class accepted, so
                                    // POLYLINE entities are refused.
                                    if (o3.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                                    {
                                        ed.WriteMessage($"\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                        return;
                                    }


                                    // o2 creates or overwrites the NC file. Every polyline picked
                                    // in this session is written into this one file, and it stays
                                    // open until the footer is written.
                                    using (StreamWriter o2 = new StreamWriter(ress1.StringResult))
                                    {

                                        // One NC file is written for as many polylines as the user
                                        // picks in turn. Picking anything that is not an
                                        // LWPOLYLINE, or ending the pick, ends the loop, and the
                                        // closing M05/M09/M30 are written once at the end.
                                        while (o3.Status == PromptStatus.OK && o3.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                                        {

                                            // This transaction covers the approach-point marking,
                                            // reading the picked polyline and drawing the A/B
                                            // labels. If the approach prompt fails, the method
                                            // returns from inside the using block, so o2 is closed
                                            // without the M05/M09/M30 footer.
                                            using (Transaction tr = doc.TransactionManager.StartTransaction())
                                            {
                                                PromptPointResult approachPointResult = ed.GetPoint("\nアプローチポイントは：");
                                                if (approachPointResult.Status != PromptStatus.OK) return;
                                                {

                                                    // The command string switches to a top view and
                                                    // draws a circle of radius 0.04 at the approach
                                                    // point. It zooms to that last object, then trims
                                                    // with it as the cutting edge, picking at the
                                                    // approach point, and finally zooms back. This cuts
                                                    // the picked polyline where it passes through the
                                                    // approach point, leaving a small gap there.
                                                    using (ResultBuffer rb = new ResultBuffer())
                                                    {
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "_view"));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "_top"));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "circle"));
                                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(approachPointResult.Value.X, approachPointResult.Value.Y, approachPointResult.Value.Z)));
                                                        rb.Add(new TypedValue((int)LispDataType.Double, 0.04));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "zoom"));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "O"));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "L"));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "trim"));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "L"));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(approachPointResult.Value.X, approachPointResult.Value.Y, approachPointResult.Value.Z)));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "zoom"));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "P"));



                                                        acedCmd(rb.ResbufObject);
                                                    }

                                                    // The picked polyline is read again after the trim.
                                                    // This loop takes its first two vertices for the A
                                                    // and B labels and also builds per-vertex records in
                                                    // the same nine-field layout as the offset loop
                                                    // below. The polyline needs at least two vertices,
                                                    // because vertex 1 is read at index 0.
                                                    Polyline acPoly = tr.GetObject(o3.ObjectId, OpenMode.ForRead) as Polyline;
                                                    s2 = 0;
                                                    if (acPoly != null)
                                                    {
                                                        for (int i = 0; i <= (acPoly.NumberOfVertices - 1); ++i)
                                                        {
                                                            // s2 was set to 0 just above, so only the first
                                                            // index stores A (vertex 0, whose Z also becomes the
                                                            // label height z3) and B (vertex 1).
                                                            if (s2 == 0)
                                                            {
                                                                X3 = acPoly.GetPoint3dAt(i).X;
                                                                Y3 = acPoly.GetPoint3dAt(i).Y;
                                                                X4 = acPoly.GetPoint3dAt(i + 1).X;
                                                                Y4 = acPoly.GetPoint3dAt(i + 1).Y;
                                                                z3 = acPoly.GetPoint3dAt(i).Z;
                                                                s2 = 1;
                                                            }

                                                            var a4 = acPoly.GetSegmentType(i);
                                                            // Both branches compute the same vertex angle. This
                                                            // one takes the current vertex from x1/y1, which the
                                                            // previous iteration set to the next vertex, while
                                                            // the other branch reads vertex i directly and also
                                                            // stores it in x2/y2.
                                                            if (s3 != 0)
                                                            {
                                                                var arc = acPoly.GetArcSegmentAt(i);
                                                                var po1 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), 0, 10);
                                                                var v1 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(po1);
                                                                var v2 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(x1, y1));
                                                                var v3 = v2;
                                                                if (i == (acPoly.NumberOfVertices - 1))
                                                                {
                                                                    v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(x2, y2));
                                                                }
                                                                else
                                                                {

                                                                    v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(acPoly.GetPoint3dAt(i + 1).X, acPoly.GetPoint3dAt(i + 1).Y));
                                                                }
                                                                // GetAngleTo returns an unsigned angle between 0 and
                                                                // π. For a vertex at or below the centre (Y5 ≤ 0) it
                                                                // is replaced by 6.28318 minus that angle, which
                                                                // puts X5 on a 0 to 2π scale measured from v1; an
                                                                // unsigned angle of 1.0 below the centre becomes
                                                                // 5.28318.
                                                                X5 = v1.GetAngleTo(v2);
                                                                X6 = v1.GetAngleTo(v3);
                                                                double Y5 = (y1 - arc.Center.Y);
                                                                if (Y5 <= 0)
                                                                {
                                                                    X5 = 6.28318 - X5;
                                                                    X6 = 6.28318 - X6;
                                                                }
                                                                if (Y5 > 0 && X5 > 3.14159)
                                                                {
                                                                    X5 = 6.28318 - X5;
                                                                    X6 = 6.28318 - X6;
                                                                }
                                                                var po9 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), X5 + arc.EndAngle, arc.Radius);
                                                                // A segment whose arc comes back with radius 1
                                                                // centred on the origin is stored as a straight
                                                                // record, with 9999.999 in both centre fields. Every
                                                                // other segment keeps its centre, angle, radius and
                                                                // end angle.
                                                                if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                                                {
                                                                    if (i == (acPoly.NumberOfVertices - 1))
                                                                    {
                                                                        L1.Add(x2.ToString("0.000"));
                                                                        L1.Add(y2.ToString("0.000"));
                                                                    }
                                                                    else
                                                                    {

                                                                        L1.Add(acPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                        L1.Add(acPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                                    }
                                                                    L1.Add(acPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                                    L1.Add(acPoly.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                    // 9999.999 in the centre fields is the marker that
                                                                    // the NC reader tests to choose a linear move
                                                                    // instead of an arc.
                                                                    L1.Add("9999.999");
                                                                    L1.Add("9999.999");
                                                                    // The last index gets 0.001 in the three trailing
                                                                    // fields instead of 0.000. The reader checks for
                                                                    // this to tell the segment that closes back to x2/y2
                                                                    // from the others.
                                                                    if (i == (acPoly.NumberOfVertices - 1))
                                                                    {
                                                                        L1.Add("0.001");
                                                                        L1.Add("0.001");
                                                                        L1.Add("0.001");
                                                                    }
                                                                    else
                                                                    {
                                                                        L1.Add("0.000");
                                                                        L1.Add("0.000");
                                                                        L1.Add("0.000");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (i == (acPoly.NumberOfVertices - 1))
                                                                    {
                                                                        L1.Add(x2.ToString("0.000"));
                                                                        L1.Add(y2.ToString("0.000"));

                                                                    }
                                                                    else
                                                                    {
                                                                        L1.Add(acPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                        L1.Add(acPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));

                                                                    }
                                                                    L1.Add(acPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                                    L1.Add(acPoly.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                    L1.Add(arc.Center.X.ToString("0.000"));
                                                                    L1.Add(arc.Center.Y.ToString("0.000"));
                                                                    L1.Add(X5.ToString("0.000"));
                                                                    L1.Add(arc.Radius.ToString("0.000"));
                                                                    L1.Add(arc.EndAngle.ToString("0.000"));


                                                                }

                                                            }
                                                            else
                                                            {

                                                                // This branch runs while s3 is zero. It reads vertex
                                                                // i directly and, after the record is built, saves
                                                                // that vertex in x2/y2 as the end point of the final
                                                                // segment.
                                                                var arc = acPoly.GetArcSegmentAt(i);
                                                                var po1 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), 0, 10);
                                                                var v1 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(po1);
                                                                Vector2d v2 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(acPoly.GetPoint3dAt(i).X, acPoly.GetPoint3dAt(i).Y));
                                                                var v3 = v2;
                                                                if (i == (acPoly.NumberOfVertices - 1))
                                                                {
                                                                    v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(x2, y2));
                                                                }
                                                                else
                                                                {

                                                                    v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(acPoly.GetPoint3dAt(i + 1).X, acPoly.GetPoint3dAt(i + 1).Y));
                                                                }
                                                                X5 = v1.GetAngleTo(v2);
                                                                X6 = v1.GetAngleTo(v3);
                                                                double Y5 = (acPoly.GetPoint3dAt(i).Y - arc.Center.Y);
                                                                if (Y5 <= 0)
                                                                {
                                                                    X5 = 6.28318 - X5;
                                                                    X6 = 6.28318 - X6;
                                                                }
                                                                if (Y5 > 0 && X5 > 3.14159)
                                                                {
                                                                    X5 = 6.28318 - X5;
                                                                    X6 = 6.28318 - X6;
                                                                }
                                                                var po9 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), X5 + arc.EndAngle, arc.Radius);
                                                                if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                                                {
                                                                    if (i == (acPoly.NumberOfVertices - 1))
                                                                    {
                                                                        L1.Add(x2.ToString("0.000"));
                                                                        L1.Add(y2.ToString("0.000"));
                                                                    }
                                                                    else
                                                                    {
                                                                        L1.Add(acPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                        L1.Add(acPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                                    }
                                                                    L1.Add(acPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                                    L1.Add(acPoly.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                    L1.Add("9999.999");
                                                                    L1.Add("9999.999");
                                                                    if (i == (acPoly.NumberOfVertices - 1))
                                                                    {
                                                                        L1.Add("0.001");
                                                                        L1.Add("0.001");
                                                                        L1.Add("0.001");
                                                                    }
                                                                    else
                                                                    {
                                                                        L1.Add("0.000");
                                                                        L1.Add("0.000");
                                                                        L1.Add("0.000");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (i == (acPoly.NumberOfVertices - 1))
                                                                    {
                                                                        L1.Add(x2.ToString("0.000"));
                                                                        L1.Add(y2.ToString("0.000"));

                                                                    }
                                                                    else
                                                                    {
                                                                        L1.Add(acPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                        L1.Add(acPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));

                                                                    }
                                                                    L1.Add(acPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                                    L1.Add(acPoly.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                    L1.Add(arc.Center.X.ToString("0.000"));
                                                                    L1.Add(arc.Center.Y.ToString("0.000"));
                                                                    L1.Add(X5.ToString("0.000"));
                                                                    L1.Add(arc.Radius.ToString("0.000"));
                                                                    L1.Add(arc.EndAngle.ToString("0.000"));
                                                                }

                                                                // x2/y2 keep this vertex for the last index, whose
                                                                // record ends here; s3 then moves on so later
                                                                // vertices use the other branch.
                                                                x2 = acPoly.GetPoint3dAt(i).X;
                                                                y2 = acPoly.GetPoint3dAt(i).Y;
                                                                s3 += 1;

                                                            }
                                                            // x1/y1 get the next vertex, or vertex i itself at
                                                            // the last index, for the following iteration's
                                                            // branch to read.
                                                            if (i == (acPoly.NumberOfVertices - 1))
                                                            {

                                                                x1 = acPoly.GetPoint3dAt(i).X;
                                                                y1 = acPoly.GetPoint3dAt(i).Y;
                                                            }
                                                            else
                                                            {
                                                                x1 = acPoly.GetPoint3dAt(i + 1).X;
                                                                y1 = acPoly.GetPoint3dAt(i + 1).Y;
                                                            }


                                                        }
                                                        s1 = 0;

                                                        // Labels A (first vertex) and B (second vertex) are
                                                        // drawn 5 high at the polyline's Z. They give the
                                                        // direction prompt below points to refer to:
                                                        // direction 1 cuts from A toward B, direction 2 from
                                                        // B toward A.
                                                        using (ResultBuffer rb = new ResultBuffer())
                                                        {
                                                            rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                            rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(X3, Y3, z3)));
                                                            rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                                            rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                                            rb.Add(new TypedValue((int)LispDataType.Text, "A"));
                                                            rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                            rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(X4, Y4, z3)));
                                                            rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                                            rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                                            rb.Add(new TypedValue((int)LispDataType.Text, "B"));
                                                            acedCmd(rb.ResbufObject);
                                                        }

                                                        tr.Commit();
                                                    }

                                                }
                                            }

                                            // A second transaction covers the direction and
                                            // start-point prompts, the measure points and the
                                            // distance search. It is committed inside the point
                                            // cleanup further down.
                                            using (Transaction tr = doc.TransactionManager.StartTransaction())
                                            {



                                                PromptDoubleOptions optj = new PromptDoubleOptions("\nアプローチはA点, 加工方向は < (A→B)--1 or (B→A)--2 >:");
                                                PromptDoubleResult resj = ed.GetDouble(optj);

                                                if (resj.Status == PromptStatus.OK)
                                                {

                                                    // The direction is typed as a double and truncated,
                                                    // so 1.9 gives 1. Any value other than 1 or 2 ends
                                                    // the command below.
                                                    t2 = (int)resj.Value;
                                                    ed.WriteMessage("\n加工方向は {0} です", resj.Value);
                                                    // Once the direction is answered, the U command
                                                    // undoes the most recent command group in the
                                                    // drawing.
                                                    using (ResultBuffer rb = new ResultBuffer())
                                                    {
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                                                        acedCmd(rb.ResbufObject);
                                                    }
                                                }
                                                else
                                                {
                                                    ed.WriteMessage("\nステータス {0}", resj.Status);
                                                    return;
                                                }
                                                if (t2 != 1 && t2 != 2)
                                                {
                                                    ed.WriteMessage("\n入力値が範囲外です、中断します");
                                                    return;
                                                }



                                                // The start point decides where the pocket begins.
                                                // As p4 it is the side point for every OFFSET, its
                                                // sampled distance to the contour sets how many
                                                // offsets are made, and it becomes X3/Y3, the start
                                                // of the first lead-in move.
                                                PromptPointOptions pp6 = new PromptPointOptions("\nスタートポイントは: ");
                                                PromptPointResult ppr6 = ed.GetPoint(pp6);
                                                if (ppr6.Status == PromptStatus.OK)
                                                {
                                                    ed.WriteMessage("\nX{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", ppr6.Value.X, ppr6.Value.Y, ppr6.Value.Z);
                                                    p4 = ppr6.Value;
                                                }
                                                else
                                                {
                                                    ed.WriteMessage("\nステータス {0}", ppr6.Status);
                                                    return;
                                                }



                                                {
                                                    // An S label is placed at the start point. MEASURE
                                                    // then drops POINT entities along the picked
                                                    // polyline every 1 unit, and these give a sampled
                                                    // way to find how close the start point lies to the
                                                    // contour.
                                                    using (ResultBuffer rb = new ResultBuffer())
                                                    {
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(ppr6.Value.X, ppr6.Value.Y, z3)));
                                                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                                        rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "S"));
                                                        rb.Add(new TypedValue((int)LispDataType.Text, "_measure"));
                                                        rb.Add(new TypedValue((int)LispDataType.ObjectId, o3.ObjectId));
                                                        rb.Add(new TypedValue((int)LispDataType.Double, 1));
                                                        acedCmd(rb.ResbufObject);
                                                    }
                                                }


                                                {
                                                    SelectionFilter flt2 = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") });
                                                    {

                                                        // The nearest sample wins: y3 starts at 10000 and is
                                                        // replaced by each point's XY distance to the start
                                                        // point when that distance is not larger. Because
                                                        // samples are 1 unit apart, the result can exceed
                                                        // the true distance by up to about half a unit. If
                                                        // no point is found, y3 keeps its earlier value; on
                                                        // the first polyline that value is 0, so Z2 starts
                                                        // at −0.01 and no offset is cut.
                                                        PromptSelectionResult selRes2 = ed.SelectAll(flt2);
                                                        s3 = 0;
                                                        if (selRes2.Status == PromptStatus.OK)
                                                        {
                                                            ObjectIdCollection ids = new ObjectIdCollection(selRes2.Value.GetObjectIds());
                                                            // tr2 is disposed without Commit, which aborts it,
                                                            // so the erasures made in this loop are rolled back.
                                                            // The second selection below removes the points for
                                                            // good.
                                                            using (Transaction tr2 = doc.TransactionManager.StartTransaction())
                                                            {
                                                                y3 = 10000;
                                                                foreach (ObjectId id in ids)
                                                                {
                                                                    pointCount += 1;
                                                                    // Each point's stretch points give its position, and
                                                                    // the distance is measured in XY only, ignoring Z.
                                                                    using (Entity ent = tr2.GetObject(id, OpenMode.ForWrite) as Entity)
                                                                    {
                                                                        Point3dCollection pts = new Point3dCollection();
                                                                        ent.GetStretchPoints(pts);
                                                                        foreach (Point3d p in pts)
                                                                        {

                                                                            Z2 = new Point3d(ppr6.Value.X, ppr6.Value.Y, 0).DistanceTo(new Point3d(p.X, p.Y, 0));
                                                                            if (Z2 <= y3)
                                                                            {
                                                                                y3 = Z2;
                                                                            }
                                                                        }
                                                                        tr2.GetObject(id, OpenMode.ForWrite).Erase();
                                                                    }
                                                                }


                                                            }
                                                        }
                                                        {
                                                            // The measure points are selected again and erased
                                                            // in a committed transaction, so no POINT entities
                                                            // remain to affect the next polyline's search.
                                                            SelectionFilter flt1 = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") });
                                                            {

                                                                PromptSelectionResult selRes1 = ed.SelectAll(flt1);
                                                                if (selRes1.Status == PromptStatus.OK)
                                                                {
                                                                    ObjectIdCollection ids1 = new ObjectIdCollection(selRes1.Value.GetObjectIds());
                                                                    using (Transaction tr1 = doc.TransactionManager.StartTransaction())
                                                                    {
                                                                        foreach (ObjectId id1 in ids1)
                                                                        {
                                                                            using (Entity ent1 = tr1.GetObject(id1, OpenMode.ForWrite) as Entity)
                                                                            {
                                                                                Point3dCollection pts1 = new Point3dCollection();
                                                                                ent1.GetStretchPoints(pts1);
                                                                                tr1.GetObject(id1, OpenMode.ForWrite).Erase();
                                                                            }
                                                                        }
                                                                        tr1.Commit();
                                                                    }
                                                                }
                                                                // U undoes the most recent command group. The outer
                                                                // transaction from the direction prompt is then
                                                                // committed.
                                                                using (ResultBuffer rb = new ResultBuffer())
                                                                {
                                                                    rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                                                                    acedCmd(rb.ResbufObject);
                                                                }
                                                                tr.Commit();

                                                                // X3/Y3 take the start point, so the first offset's
                                                                // lead-in record starts from it.
                                                                X3 = ppr6.Value.X;
                                                                Y3 = ppr6.Value.Y;
                                                            }
                                                        }
                                                    }



                                                }
                                            }



                                            // The first offset distance is 0.01 less than the
                                            // sampled distance, so it stops just short of the
                                            // start point. A distance of 3.2 gives a first offset
                                            // of 3.19.
                                            Z2 = y3 - 0.01;

                                            // L1 starts empty here and then collects this
                                            // polyline's lead-in and offset records in cutting
                                            // order.
                                            L1.Clear();
                                            // Each pass offsets the original polyline o3, not the
                                            // previous offset, by the current distance Z2 toward
                                            // the side of p4. The loop runs while Z2 is zero or
                                            // more.
                                            while (0 <= Z2)
                                            {
                                                using (Transaction acTr = Database.TransactionManager.StartTransaction())
                                                {
                                                    {

                                                        using (ResultBuffer rb = new ResultBuffer())
                                                        {
                                                            // OFFSET receives the distance Z2, the original
                                                            // polyline and p4 as the side point; the empty
                                                            // string ends the command.
                                                            rb.Add(new TypedValue((int)LispDataType.Text, "_offset"));
                                                            rb.Add(new TypedValue((int)LispDataType.Double, Z2));
                                                            rb.Add(new TypedValue((int)LispDataType.ObjectId, o3.ObjectId));
                                                            rb.Add(new TypedValue((int)LispDataType.Point3d, p4));
                                                            rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                                            acedCmd(rb.ResbufObject);
                                                        }
                                                    }
                                                    {
                                                        // The 0.01 taken off for the first offset is added
                                                        // back here, so later passes step down by exactly offsetSpacing
                                                        // from y3. This check matches only on the first
                                                        // pass, while Z2 still holds exactly y3 − 0.01.
                                                        if (Z2 == y3 - 0.01)
                                                        {
                                                            Z2 += 0.01;
                                                        }
                                                        // SelectLast picks the entity OFFSET just created.
                                                        // s2 and s3 are reset so that this offset's first
                                                        // vertex goes through the branch that stores x2/y2.
                                                        PromptSelectionResult res1 = Application.DocumentManager.MdiActiveDocument.Editor.SelectLast();
                                                        s2 = 0;
                                                        s3 = 0;

                                                        // The new entity must be a polyline; anything else
                                                        // ends the command, leaving the NC file without its
                                                        // footer.
                                                        pl1 = acTr.GetObject(res1.Value[0].ObjectId, OpenMode.ForRead) as Polyline;
                                                        if (pl1 == null)
                                                        {
                                                            ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                                            return;
                                                        }
                                                        // Offsets are set to colour index 3 in the drawing.
                                                        // Write access is taken only for that change and
                                                        // given up straight away.
                                                        pl1.UpgradeOpen();
                                                        pl1.ColorIndex = 3;
                                                        pl1.DowngradeOpen();


                                                        // Every offset starts with a lead-in record: a
                                                        // straight move from X3/Y3 to this offset's vertex
                                                        // 0. X3/Y3 is the start point for the first offset
                                                        // and the last vertex of the previous offset after
                                                        // that. For direction 2 the record is written with
                                                        // its fields reversed, because the reader maps
                                                        // fields in reverse for that direction. After the
                                                        // reader's swap, both directions move from X3/Y3 to
                                                        // vertex 0.
                                                        if (t2 == 1)
                                                        {
                                                            L2.Add(pl1.GetPoint3dAt(0).X.ToString("0.000"));
                                                            L2.Add(pl1.GetPoint3dAt(0).Y.ToString("0.000"));
                                                            L2.Add(X3.ToString("0.000"));
                                                            L2.Add(Y3.ToString("0.000"));
                                                            L2.Add("9999.999");
                                                            L2.Add("9999.999");
                                                            L2.Add("0.000");
                                                            L2.Add("0.000");
                                                            L2.Add("0.000");
                                                        }
                                                        else
                                                        {
                                                            L2.Add("0.000");
                                                            L2.Add("0.000");
                                                            L2.Add("0.000");
                                                            L2.Add("9999.999");
                                                            L2.Add("9999.999");

                                                            L2.Add(pl1.GetPoint3dAt(0).Y.ToString("0.000"));
                                                            L2.Add(pl1.GetPoint3dAt(0).X.ToString("0.000"));
                                                            L2.Add(Y3.ToString("0.000"));
                                                            L2.Add(X3.ToString("0.000"));
                                                        }
                                                        // The lead-in goes straight into L1 so it stays
                                                        // ahead of this offset's vertex records. Those
                                                        // records are gathered in L2 and, for direction 2,
                                                        // reversed before being appended.
                                                        L1.AddRange(L2);
                                                        L2.Clear();

                                                        // Each vertex i gives one nine-string record: end
                                                        // X/Y (vertex i+1, or x2/y2 at the last index),
                                                        // start X/Y (vertex i), then either centre X/Y, X5,
                                                        // radius and end angle for an arc, or 9999.999,
                                                        // 9999.999 and three 0.000 for a straight record.
                                                        // The last index uses 0.001 instead of 0.000. For a
                                                        // square (0,0),(10,0),(10,10),(0,10) stored as
                                                        // straight records, index 3 gives 0, 0, 0, 10,
                                                        // 9999.999, 9999.999, 0.001, 0.001, 0.001.
                                                        for (int i = 0; i <= (pl1.NumberOfVertices - 1); ++i)
                                                        {
                                                            var a4 = pl1.GetSegmentType(i);
                                                            // After the first vertex s3 is non-zero, so this
                                                            // branch handles every later vertex and reads its
                                                            // position from x1/y1, which the previous iteration
                                                            // set.
                                                            if (s3 != 0)
                                                            {
                                                                var arc = pl1.GetArcSegmentAt(i);
                                                                var po1 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), 0, 10);
                                                                var v1 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(po1);
                                                                var v2 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(x1, y1));
                                                                var v3 = v2;
                                                                if (i == (pl1.NumberOfVertices - 1))
                                                                {
                                                                    v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(x2, y2));
                                                                }
                                                                else
                                                                {

                                                                    v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(pl1.GetPoint3dAt(i + 1).X, pl1.GetPoint3dAt(i + 1).Y));
                                                                }
                                                                // X5 is the vertex's angle around the arc centre,
                                                                // measured from v1, on a 0 to 2π scale. GetAngleTo
                                                                // is unsigned, so vertices at or below the centre
                                                                // get 6.28318 minus the angle; an unsigned 2.0 there
                                                                // becomes 4.28318.
                                                                X5 = v1.GetAngleTo(v2);
                                                                X6 = v1.GetAngleTo(v3);
                                                                double Y5 = (y1 - arc.Center.Y);
                                                                if (Y5 <= 0)
                                                                {
                                                                    X5 = 6.28318 - X5;
                                                                    X6 = 6.28318 - X6;
                                                                }
                                                                if (Y5 > 0 && X5 > 3.14159)
                                                                {
                                                                    X5 = 6.28318 - X5;
                                                                    X6 = 6.28318 - X6;

                                                                }
                                                                var po9 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), X5 + arc.EndAngle, arc.Radius);
                                                                // A radius of exactly 1 centred exactly on the
                                                                // origin selects the straight layout. Any other
                                                                // segment, however small, is written with its arc
                                                                // data.
                                                                if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                                                {
                                                                    if (i == (pl1.NumberOfVertices - 1))
                                                                    {
                                                                        L2.Add(x2.ToString("0.000"));
                                                                        L2.Add(y2.ToString("0.000"));
                                                                    }
                                                                    else
                                                                    {
                                                                        L2.Add(pl1.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                        L2.Add(pl1.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                                    }
                                                                    L2.Add(pl1.GetPoint3dAt(i).X.ToString("0.000"));
                                                                    L2.Add(pl1.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                    L2.Add("9999.999");
                                                                    L2.Add("9999.999");
                                                                    if (i == (pl1.NumberOfVertices - 1))
                                                                    {
                                                                        L2.Add("0.001");
                                                                        L2.Add("0.001");
                                                                        L2.Add("0.001");
                                                                    }
                                                                    else
                                                                    {
                                                                        L2.Add("0.000");
                                                                        L2.Add("0.000");
                                                                        L2.Add("0.000");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (i == (pl1.NumberOfVertices - 1))
                                                                    {
                                                                        L2.Add(x2.ToString("0.000"));
                                                                        L2.Add(y2.ToString("0.000"));

                                                                    }
                                                                    else
                                                                    {
                                                                        L2.Add(pl1.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                        L2.Add(pl1.GetPoint3dAt(i + 1).Y.ToString("0.000"));

                                                                    }
                                                                    L2.Add(pl1.GetPoint3dAt(i).X.ToString("0.000"));
                                                                    L2.Add(pl1.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                    L2.Add(arc.Center.X.ToString("0.000"));
                                                                    L2.Add(arc.Center.Y.ToString("0.000"));
                                                                    L2.Add(X5.ToString("0.000"));
                                                                    L2.Add(arc.Radius.ToString("0.000"));
                                                                    L2.Add(arc.EndAngle.ToString("0.000"));


                                                                }

                                                                // X3/Y3 follow the current vertex; they are set
                                                                // again at the end of each iteration, so after the
                                                                // loop they hold the last vertex.
                                                                X3 = pl1.GetPoint3dAt(i).X;
                                                                Y3 = pl1.GetPoint3dAt(i).Y;

                                                            }
                                                            else
                                                            {

                                                                // This branch runs once per offset, for vertex 0,
                                                                // because s3 was reset before the loop. It saves
                                                                // vertex 0 in x2/y2 so the last index's record
                                                                // closes back to it.
                                                                var arc = pl1.GetArcSegmentAt(i);
                                                                var po1 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), 0, 10);
                                                                var v1 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(po1);
                                                                Vector2d v2 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(pl1.GetPoint3dAt(i).X, pl1.GetPoint3dAt(i).Y));
                                                                var v3 = v2;
                                                                if (i == (pl1.NumberOfVertices - 1))
                                                                {
                                                                    v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(x2, y2));
                                                                }
                                                                else
                                                                {

                                                                    v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(pl1.GetPoint3dAt(i + 1).X, pl1.GetPoint3dAt(i + 1).Y));
                                                                }
                                                                X5 = v1.GetAngleTo(v2);
                                                                X6 = v1.GetAngleTo(v3);
                                                                double Y5 = (pl1.GetPoint3dAt(i).Y - arc.Center.Y);
                                                                if (Y5 <= 0)
                                                                {
                                                                    X5 = 6.28318 - X5;
                                                                    X6 = 6.28318 - X6;
                                                                }
                                                                // Here the non-short-circuit & has the same result
                                                                // as && because both operands are plain comparisons.
                                                                if (Y5 > 0 & X5 > 3.14159)
                                                                {
                                                                    X5 = 6.28318 - X5;
                                                                    X6 = 6.28318 - X6;

                                                                }
                                                                var po9 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), X5 + arc.EndAngle, arc.Radius);
                                                                if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                                                {
                                                                    if (i == (pl1.NumberOfVertices - 1))
                                                                    {
                                                                        L2.Add(x2.ToString("0.000"));
                                                                        L2.Add(y2.ToString("0.000"));
                                                                    }
                                                                    else
                                                                    {
                                                                        L2.Add(pl1.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                        L2.Add(pl1.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                                    }
                                                                    L2.Add(pl1.GetPoint3dAt(i).X.ToString("0.000"));
                                                                    L2.Add(pl1.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                    L2.Add("9999.999");
                                                                    L2.Add("9999.999");
                                                                    if (i == (pl1.NumberOfVertices - 1))
                                                                    {
                                                                        L2.Add("0.001");
                                                                        L2.Add("0.001");
                                                                        L2.Add("0.001");
                                                                    }
                                                                    else
                                                                    {
                                                                        L2.Add("0.000");
                                                                        L2.Add("0.000");
                                                                        L2.Add("0.000");
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (i == (pl1.NumberOfVertices - 1))
                                                                    {
                                                                        L2.Add(x2.ToString("0.000"));
                                                                        L2.Add(y2.ToString("0.000"));

                                                                    }
                                                                    else
                                                                    {
                                                                        L2.Add(pl1.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                        L2.Add(pl1.GetPoint3dAt(i + 1).Y.ToString("0.000"));

                                                                    }
                                                                    L2.Add(pl1.GetPoint3dAt(i).X.ToString("0.000"));
                                                                    L2.Add(pl1.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                    L2.Add(arc.Center.X.ToString("0.000"));
                                                                    L2.Add(arc.Center.Y.ToString("0.000"));
                                                                    L2.Add(X5.ToString("0.000"));
                                                                    L2.Add(arc.Radius.ToString("0.000"));
                                                                    L2.Add(arc.EndAngle.ToString("0.000"));
                                                                }

                                                                // x2/y2 now hold vertex 0 of this offset, and the
                                                                // record for the last index uses them as its end
                                                                // point.
                                                                x2 = pl1.GetPoint3dAt(i).X;
                                                                y2 = pl1.GetPoint3dAt(i).Y;
                                                                s3 += 1;

                                                            }
                                                            if (i == (pl1.NumberOfVertices - 1))
                                                            {

                                                                x1 = pl1.GetPoint3dAt(i).X;
                                                                y1 = pl1.GetPoint3dAt(i).Y;
                                                            }
                                                            else
                                                            {
                                                                x1 = pl1.GetPoint3dAt(i + 1).X;
                                                                y1 = pl1.GetPoint3dAt(i + 1).Y;
                                                            }
                                                            // X3/Y3 end as this offset's last vertex, which the
                                                            // next offset's lead-in record stores as its start.
                                                            X3 = pl1.GetPoint3dAt(i).X;
                                                            Y3 = pl1.GetPoint3dAt(i).Y;
                                                        }
                                                        s1 = 0;
                                                        // For direction 2 the whole list of vertex records
                                                        // is reversed string by string. This both reverses
                                                        // the order of the moves and flips the fields inside
                                                        // each record, and the reader's reversed field
                                                        // mapping undoes the flip.
                                                        if (t2 == 2)
                                                        {
                                                            L2.Reverse();
                                                        }
                                                        s1 = 0;

                                                        L1.AddRange(L2);
                                                        L2.Clear();
                                                    }
                                                    acTr.Commit();
                                                }

                                                // Offsets shrink by offsetSpacing each pass. The first time the
                                                // distance drops below zero, it is set once to
                                                // 0.0001 so one last pass runs almost on the contour
                                                // itself. s4 stops this clamp from repeating, so the
                                                // loop then ends. For example, with y3 = 5.3 and offsetSpacing
                                                // = 2 the offsets are 5.29, 3.3, 1.3 and 0.0001. A
                                                // offsetSpacing of zero or less is refused after the dialog.
                                                Z2 = Z2 - offsetSpacing;
                                                if (Z2 < 0 && s4 == 0)
                                                {
                                                    Z2 = 0.0001;
                                                    s4 = 1;

                                                }


                                            }


                                            // The clamp flag is cleared for the next polyline. L2
                                            // receives a copy of all of this polyline's records,
                                            // lead-ins and offsets in order, ready to be replayed
                                            // at each depth.
                                            s4 = 0;
                                            L2.Clear();
                                            L2.AddRange(L1);
                                            Z3 = startHeight;


                                            // オフセットした線を送り
                                            if (headerWritten == 0)
                                            {


                                                // % opens the program and G90 selects absolute
                                                // coordinates; every X/Y below is absolute relative
                                                // to p3.
                                                o2.WriteLine("%");

                                                o2.WriteLine("G90");
                                                // G92 sets the current position to the
                                                // coordinate-setting point, which is measured from
                                                // the origin, at the rapid height. This header goes
                                                // out only once per file, since headerWritten stays 1 for the
                                                // rest of the command.
                                                o2.WriteLine("G92X{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", (ppr3.Value.X - p3.X), (ppr3.Value.Y - p3.Y), rapidHeight);
                                                // S and F use the format 0, which rounds to a whole
                                                // number: a spindle speed of 1200.000 gives S1200.
                                                // M03 starts the spindle and M08 turns coolant on
                                                // before the first move.
                                                o2.WriteLine($"S{spindleSpeed:0}");
                                                o2.WriteLine("M03");
                                                o2.WriteLine("M08");
                                                o2.WriteLine($"F{feedRate:0}");

                                                // A rapid move to the point G92 just declared, at
                                                // rapid height. An origin at (100, 50), a coordinate
                                                // point at (110, 50) and a rapid height of 30 give
                                                // G00X10.000Y0.000Z30.000.
                                                o2.WriteLine("G00X{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", (ppr3.Value.X - p3.X), (ppr3.Value.Y - p3.Y), rapidHeight);
                                                headerWritten = 1;


                                            }


                                            {

                                               
                                                int st2 = 1;
                                                // x1/y1 are given 999 before the first record; they
                                                // are overwritten as each record is handled.
                                                x1 = 999;
                                                y1 = 999;


                                                {
                                                    // s marks whether the current depth pass has written
                                                    // its approach, st3 is the field index 0 to 8 within
                                                    // the current record, and st5 whether the pass's
                                                    // first feed move has carried the compensation code.
                                                    // endDepthClamped lets the final depth be pulled up
                                                    // to endHeight only once.
                                                    int s = 0;
                                                    int st3 = 0;
                                                    int st5 = 0;
                                                    Z3 = startHeight;
                                                    int endDepthClamped = 0;

                                                    // Depth passes run from the start height startHeight down to
                                                    // the end height endHeight, adding depthStep each time, so depthStep has
                                                    // to be negative; a zero or positive depthStep is refused
                                                    // after the dialog. Every pass replays the full
                                                    // L2 path at height Z3.
                                                    while (Z3 >= endHeight)
                                                    {
                                                        if (st2 == 2)
                                                        {
                                                            s1 = 0;
                                                        }
                                                        if (st2 == 1 && s1 == 1)
                                                        {
                                                            s1 = 2;
                                                        }
                                                        if (st2 == 1 && s1 == 3)
                                                        {
                                                            s1 = 2;
                                                        }




                                                        // s is cleared for every depth pass so each pass
                                                        // writes its own approach. st3 is never cleared
                                                        // between passes but stays aligned, because L2
                                                        // always holds whole nine-field records.
                                                        s = 0;
                                                        // Fields are read one string at a time, and a record
                                                        // is only acted on when its ninth field arrives.
                                                        // Double.Parse reads back text written with the same
                                                        // current culture.
                                                        foreach (string u1 in L2)
                                                        {
                                                            // Direction 1 maps fields 0 to 8 onto X1, Y1, X2,
                                                            // Y2, X7, Y7, x4, y4, x5: target, start, centre, X5
                                                            // angle, radius and end angle. Direction 2 fills the
                                                            // same variables from field 8 down to field 0,
                                                            // because its records were reversed string by
                                                            // string.
                                                            if (st3 == 0)
                                                            {
                                                                if (t2 == 1)
                                                                {
                                                                    X1 = double.Parse(u1);
                                                                }
                                                                else
                                                                {
                                                                    x5 = double.Parse(u1);
                                                                }
                                                                st3 = 1;
                                                            }
                                                            else if (st3 == 1)
                                                            {
                                                                if (t2 == 1)
                                                                {
                                                                    Y1 = double.Parse(u1);
                                                                }
                                                                else
                                                                {
                                                                    y4 = double.Parse(u1);
                                                                }

                                                                st3 = 2;

                                                            }
                                                            else if (st3 == 2)
                                                            {
                                                                if (t2 == 1)
                                                                {
                                                                    X2 = double.Parse(u1);
                                                                }
                                                                else
                                                                {
                                                                    x4 = double.Parse(u1);
                                                                }
                                                                st3 = 3;

                                                            }

                                                            else if (st3 == 3)
                                                            {
                                                                if (t2 == 1)
                                                                {
                                                                    Y2 = double.Parse(u1);
                                                                }
                                                                else
                                                                {
                                                                    Y7 = double.Parse(u1);
                                                                }



                                                                st3 = 4;
                                                            }

                                                            else if (st3 == 4)
                                                            {
                                                                if (t2 == 1)
                                                                {
                                                                    X7 = double.Parse(u1);
                                                                }
                                                                else
                                                                {
                                                                    X7 = double.Parse(u1);
                                                                }

                                                                st3 = 5;
                                                            }
                                                            else if (st3 == 5)
                                                            {
                                                                if (t2 == 1)
                                                                {
                                                                    Y7 = double.Parse(u1);
                                                                }
                                                                else
                                                                {
                                                                    Y2 = double.Parse(u1);
                                                                }


                                                                st3 = 6;

                                                            }


                                                            else if (st3 == 6)
                                                            {
                                                                if (t2 == 1)
                                                                {
                                                                    x4 = double.Parse(u1);
                                                                }
                                                                else
                                                                {
                                                                    X2 = double.Parse(u1);
                                                                }

                                                                st3 = 7;
                                                            }
                                                            else if (st3 == 7)
                                                            {

                                                                if (t2 == 1)
                                                                {
                                                                    y4 = double.Parse(u1);
                                                                }
                                                                else
                                                                {
                                                                    Y1 = double.Parse(u1);
                                                                }

                                                                st3 = 8;
                                                            }
                                                            else if (st3 == 8)
                                                            {

                                                                if (t2 == 1)
                                                                {
                                                                    x5 = double.Parse(u1);
                                                                }
                                                                else
                                                                {
                                                                    X1 = double.Parse(u1);
                                                                }
                                                                st3 = 0;
                                                                // s marks the first record of a depth pass. That
                                                                // record gets the approach: a rapid XY move, a move
                                                                // to 5 above the start height startHeight, then a G01 plunge
                                                                // to the current depth Z3.
                                                                if (s == 0)
                                                                {
                                                                    // The progress message is written once per depth
                                                                    // pass, when the pass's first record is read.
                                                                    ed.WriteMessage("\nNCデータ作成中です。お待ちください。");

                                                                    // The approach heads for the first record's start,
                                                                    // which is the start point. In direction 1 that is
                                                                    // X2/Y2. In direction 2 the swap further down has
                                                                    // not happened yet, so it is still in X1/Y1. Both
                                                                    // paths move in XY, go to startHeight + 5 and then
                                                                    // plunge with G01 to Z3.
                                                                    if (t2 == 1)
                                                                    {
                                                                        o2.WriteLine("X{0:0.000}" + "Y{1:0.000}", (X2 - p3.X), (Y2 - p3.Y));
                                                                        o2.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                                        o2.WriteLine("G01Z{0:0.000}", Z3);

                                                                    }
                                                                    else if (X7 == 9999.999 && Y7 == 9999.999)
                                                                    {
                                                                        // A record with the 0.001 markers is the segment
                                                                        // closing back to vertex 0. For such a record, the
                                                                        // XY approach and the plunge here are written only
                                                                        // in direction 1.
                                                                        if (x4 == 0.001 && y4 == 0.001 && x5 == 0.001)
                                                                        {
                                                                            if (t2 == 1)
                                                                            {

                                                                                o2.WriteLine("X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                                o2.WriteLine("Z{0:0.000}", (startHeight + 5));



                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            o2.WriteLine("X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                            o2.WriteLine("Z{0:0.000}", (startHeight + 5));


                                                                        }

                                                                        if (x4 == 0.001 && y4 == 0.001 && x5 == 0.001)
                                                                        {

                                                                            if (t2 == 1)
                                                                            {
                                                                                o2.WriteLine("G01Z{0:0.000}", Z3);


                                                                            }
                                                                        }

                                                                        else
                                                                        {
                                                                            o2.WriteLine("G01Z{0:0.000}", Z3);

                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (x4 == 0.001 && y4 == 0.001 && x5 == 0.001)
                                                                        {

                                                                            o2.WriteLine("X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                            o2.WriteLine("Z{0:0.000}", (startHeight + 5));


                                                                        }

                                                                        else
                                                                        {
                                                                            o2.WriteLine("X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                            o2.WriteLine("Z{0:0.000}", (startHeight + 5));

                                                                        }

                                                                        {
                                                                            o2.WriteLine("G01Z{0:0.000}", Z3);
                                                                        }
                                                                    }
                                                                    // st5 is cleared so the first feed move after the
                                                                    // plunge carries the G40/G41/G42 code chosen by t1,
                                                                    // with D1 for 41 and 42.
                                                                    st5 = 0;
                                                                    s1 = 1;

                                                                }
                                                                s = 1;
                                                                if (st2 == 1 && s1 == 2)
                                                                {

                                                                    s1 = 3;
                                                                }

                                                                // Direction 2 records describe each segment from its
                                                                // far end, so target and start are swapped, with
                                                                // x1/y1 as temporary space. Afterwards X1/Y1 hold
                                                                // the vertex the reversed path moves to and X2/Y2
                                                                // the vertex it leaves, which keeps I/J and the
                                                                // G02/G03 test in step.
                                                                if (t2 == 2)
                                                                {
                                                                    x1 = X2;
                                                                    y1 = Y2;
                                                                    X2 = X1;
                                                                    Y2 = Y1;
                                                                    X1 = x1;
                                                                    Y1 = y1;


                                                                }

                                                                else
                                                                {

                                                                    x1 = X1;
                                                                    y1 = Y1;

                                                                }

                                                                // Records with 9999.999 in both centre fields become
                                                                // linear moves to X1/Y1 relative to p3. Every other
                                                                // record is cut as an arc.
                                                                if (X7 == 9999.999 && Y7 == 9999.999)
                                                                {
                                                                    // Records with 0.001 markers close the offset back
                                                                    // to vertex 0. In direction 1 such a move is skipped
                                                                    // when its target is exactly (0, 0).
                                                                    if (x4 == 0.001 && y4 == 0.001 && x5 == 0.001)
                                                                    {

                                                                        if (t2 == 1)
                                                                        {
                                                                            if ((X1 != 0 || Y1 != 0) && st2 == 1)
                                                                            {
                                                                                if (st5 == 1)
                                                                                {
                                                                                    o2.WriteLine("G01X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                else
                                                                                {
                                                                                    if (t1 == 0)
                                                                                    {
                                                                                        o2.WriteLine("G40G01X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                                    }
                                                                                    if (t1 == 1)
                                                                                    {
                                                                                        o2.WriteLine("G41G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));
                                                                                    }
                                                                                    if (t1 == 2)
                                                                                    {
                                                                                        o2.WriteLine("G42G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));
                                                                                    }
                                                                                    st5 = 1;
                                                                                }


                                                                            }
                                                                        }
                                                                        else if (X1 == 0 && Y1 == 0)
                                                                        {
                                                                            if (st5 == 1)
                                                                            {
                                                                                o2.WriteLine("G01X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                                o2.WriteLine("G01Z{0:0.000}", Z3);
                                                                            }
                                                                            else
                                                                            {
                                                                                if (t1 == 0)
                                                                                {
                                                                                    o2.WriteLine("G40G01X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                if (t1 == 1)
                                                                                {
                                                                                    o2.WriteLine("G41G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                if (t1 == 2)
                                                                                {
                                                                                    o2.WriteLine("G42G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                st5 = 1;
                                                                            }

                                                                        }

                                                                        else if (st2 == 2)
                                                                        {

                                                                            if (st5 == 1)
                                                                            {
                                                                                o2.WriteLine("G01X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                            }
                                                                            else
                                                                            {
                                                                                if (t1 == 0)
                                                                                {
                                                                                    o2.WriteLine("G40G01X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                if (t1 == 1)
                                                                                {
                                                                                    o2.WriteLine("G41G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                if (t1 == 2)
                                                                                {
                                                                                    o2.WriteLine("G42G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                st5 = 1;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // Otherwise, after the first feed move, direction 2
                                                                            // writes only X and Y for the closing record, so it
                                                                            // relies on G01 still being modal from the earlier
                                                                            // feed move.
                                                                            if (st5 == 1)
                                                                            {

                                                                                o2.WriteLine("X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                            }
                                                                            else
                                                                            {
                                                                                if (t1 == 0)
                                                                                {
                                                                                    o2.WriteLine("G40G01X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                if (t1 == 1)
                                                                                {
                                                                                    o2.WriteLine("G41G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                if (t1 == 2)
                                                                                {
                                                                                    o2.WriteLine("G42G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));
                                                                                }
                                                                                st5 = 1;
                                                                            }

                                                                        }


                                                                        x1 = X1;
                                                                        y1 = Y1;

                                                                    }


                                                                    else

                                                                    {
                                                                        // Ordinary straight records write G01 to the target
                                                                        // relative to p3. The first feed move of the pass
                                                                        // adds the compensation code instead. With p3 at (0,
                                                                        // 0), a target at (10, 10) and t1 = 1, this writes
                                                                        // G41G01X10.000Y10.000D1, and later moves write
                                                                        // G01X…Y….
                                                                        if (st5 == 1)
                                                                        {

                                                                            o2.WriteLine("G01X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));

                                                                        }
                                                                        else
                                                                        {
                                                                            if (t1 == 0)
                                                                            {
                                                                                o2.WriteLine("G40G01X{0:0.000}" + "Y{1:0.000}", (X1 - p3.X), (Y1 - p3.Y));

                                                                            }
                                                                            if (t1 == 1)
                                                                            {
                                                                                o2.WriteLine("G41G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));

                                                                            }
                                                                            if (t1 == 2)
                                                                            {
                                                                                o2.WriteLine("G42G01X{0:0.000}" + "Y{1:0.000}" + "D1", (X1 - p3.X), (Y1 - p3.Y));

                                                                            }
                                                                            st5 = 1;
                                                                        }
                                                                        x1 = X1;
                                                                        y1 = Y1;
                                                                    }
                                                                }

                                                                else
                                                                {
                                                                    // The arc's direction is worked out from the stored
                                                                    // values: centre X7/Y7, the angle X5 in x5, the
                                                                    // radius in y4 and the end angle in x4. sumAnglePoint lies
                                                                    // at angle x4+x5 from the centre and diffAnglePoint at
                                                                    // angle x4-x5. The direction decides which of the
                                                                    // two must match the target point.
                                                                    var sumAnglePoint = Polar2Points(new Point2d(X7, Y7), x4 + x5, y4);
                                                                    // In direction 1, x4 holds the record's X5 angle and
                                                                    // x5 its end angle, so sumAnglePoint is at X5 plus
                                                                    // the end angle and diffAnglePoint at X5 minus the
                                                                    // end angle. In direction 2 x4 holds X5 and x5 the
                                                                    // end angle as well, because the fields were
                                                                    // reversed twice.
                                                                    var diffAnglePoint = Polar2Points(new Point2d(X7, Y7), x4 - x5, y4);
                                                                    if (t2 == 1)
                                                                    {
                                                                        // A target within 0.1 of sumAnglePoint in both X and Y is
                                                                        // taken as a counter-clockwise arc, so G03 is
                                                                        // written; any other target gets G02. The 0.1 box is
                                                                        // the only tolerance, so arcs whose end points are
                                                                        // closer together than that can be classed the wrong
                                                                        // way.
                                                                        if ((X1 > sumAnglePoint.X - 0.1) && (X1 < sumAnglePoint.X + 0.1) && (Y1 > sumAnglePoint.Y - 0.1) && (Y1 < sumAnglePoint.Y + 0.1))
                                                                        {

                                                                            o2.WriteLine("G03X{0:0.000}" + "Y{1:0.000}" + "I{2:0.000}" + "J{3:0.000}", (X1 - p3.X), (Y1 - p3.Y), (X7 - X2), (Y7 - Y2));

                                                                            x1 = X1;
                                                                            y1 = Y1;
                                                                        }
                                                                        else
                                                                        {

                                                                            o2.WriteLine("G02X{0:0.000}" + "Y{1:0.000}" + "I{2:0.000}" + "J{3:0.000}", (X1 - p3.X), (Y1 - p3.Y), (X7 - X2), (Y7 - Y2));

                                                                            x1 = X1;
                                                                            y1 = Y1;
                                                                        }


                                                                    }
                                                                    else
                                                                    {

                                                                        // In direction 2 the start point X2/Y2, not the
                                                                        // target, is tested, and it is tested against
                                                                        // diffAnglePoint (angle minus X5). This matches the way the
                                                                        // record was read in reverse.
                                                                        if ((X2 > diffAnglePoint.X - 0.1) && (X2 < diffAnglePoint.X + 0.1) && (Y2 > diffAnglePoint.Y - 0.1) && (Y2 < diffAnglePoint.Y + 0.1))
                                                                        {

                                                                            // After the swap, X2/Y2 is the point the reversed
                                                                            // arc leaves, so I/J are still measured from the
                                                                            // arc's start here.
                                                                            o2.WriteLine("G03X{0:0.000}" + "Y{1:0.000}" + "I{2:0.000}" + "J{3:0.000}", (X1 - p3.X), (Y1 - p3.Y), (X7 - X2), (Y7 - Y2));

                                                                            x1 = X1;
                                                                            y1 = Y1;
                                                                        }
                                                                        else
                                                                        {

                                                                            o2.WriteLine("G02X{0:0.000}" + "Y{1:0.000}" + "I{2:0.000}" + "J{3:0.000}", (X1 - p3.X), (Y1 - p3.Y), (X7 - X2), (Y7 - Y2));

                                                                            x1 = X1;
                                                                            y1 = Y1;
                                                                        }
                                                                    }

                                                                }


                                                            }

                                                        }
                                                        // The first step past endHeight is set to endHeight once, when the
                                                        // last pass was still above endHeight, so the floor is cut
                                                        // exactly once. For example, startHeight = 0, endHeight = −5 and
                                                        // depthStep = −2 give passes at 0, −2, −4 and −5.
                                                        Z3 = Z3 + depthStep;
                                                        // Z3 minus depthStep is the height just cut. When
                                                        // that pass already sat exactly on endHeight, no
                                                        // extra pass is added: startHeight 0, endHeight −4
                                                        // and depthStep −2 give passes at 0, −2 and −4.
                                                        if (endHeight > Z3 && endDepthClamped == 0 && Z3 - depthStep > endHeight)
                                                        {
                                                            Z3 = endHeight;
                                                            endDepthClamped = 1;
                                                        }



                                                        // Each depth pass ends by cancelling compensation
                                                        // and retracting rapidly to the rapid height rapidHeight, so
                                                        // the next pass's approach starts clear of the part.
                                                        o2.WriteLine("G40");
                                                        o2.WriteLine("G00Z{0, 0:F3}", rapidHeight);

                                                    }

                                                    // The next polyline is asked for only after every
                                                    // depth pass of this one is written. A cancelled
                                                    // pick or a non-LWPOLYLINE entity ends the outer
                                                    // loop, and the footer follows.
                                                    o1 = new PromptEntityOptions("\nポリラインを選択:");
                                                    o3 = ed.GetEntity(o1);


                                                    L2.Clear();


                                                }

                                            }
                                        }




                                        // The footer is written once, after the last polyline: M05
                                        // stops the spindle, M09 turns coolant off, M30 ends the
                                        // program, and % closes it.
                                        o2.WriteLine("M05");
                                        o2.WriteLine("M09");

                                        o2.WriteLine("M30");
                                        o2.WriteLine("%");
                                        o2.Close();
                                    }

                                    {
                                        // After the NC file is closed, one more U undoes the most
                                        // recent command group in the drawing.
                                        using (ResultBuffer rb = new ResultBuffer())
                                        {
                                            rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                                            acedCmd(rb.ResbufObject);
                                        }
                                    }
                                }
                            }

                            // The closing messages appear whenever the file-prompt section
                            // finishes without returning, including when f5 is cancelled or the
                            // file prompt fails.
                            ed.WriteMessage("\n　");
                            ed.WriteMessage("\n　");
                            ed.WriteMessage("\nNC-POK");
                            ed.WriteMessage("\n終了します");



                        }
                    }
                }
            }
            else
            {
                // Shown when the year-and-month check leaves t5 at 0; nothing else in the command
                // runs in that case.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
            }
        }

    }
}
