/*
 * Adds the NC-POK2 command, which turns lightweight polylines picked in the drawing into an NC
 * program that pockets them in stacked depth passes. After a trial-period gate it collects an
 * origin, machining parameters and a tool-compensation mode, confirms them in Form5, and saves
 * them to a .txt file beside the NC file. For each approach outline it trims an opening, labels
 * the outline's ends, and can draw offsets toward the start point. It then encodes every segment
 * of the picked cutting polylines as nine-string records and replays them once per depth into
 * G00/G01/G02/G03 moves.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using GrxCAD.Runtime;
using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GrxCAD.EditorInput;
using GrxCAD.Geometry;


namespace selrenex
{
    public partial class CuttingPathPlugin : Form1
    {
        /// <summary>
        /// Registers the method as the NC-POK2 command. Nearly all working state lives in the
        /// locals declared below and is carried between loop iterations and between outlines, so
        /// where each one is reset matters: xx82 chooses the first-segment branch of a vertex scan,
        /// lld is the field index inside a nine-field record, xx1/yy1 hold the start of the next
        /// lead-in move and kka holds the cutting direction.
        /// </summary>
        [CommandMethod("NC-POK2")]
        public void GenerateSelectedLoopPocket()
        {

            // Form5 receives every prompted value as a string in its testData fields. The values
            // actually used for cutting are parsed back from those strings after the dialog
            // closes, so any edit made in the dialog wins over the typed answers. Form6 is shown
            // only when the chosen NC file already exists.
            Form5 ff5 = new Form5();
            Form6 overwriteDialog = new Form6();

            // These hold the decoded fields of the current nine-string segment record: LXx1/LYy1
            // the end point, xxs/yys the start point, llx/lly the arc centre or the 9999.999
            // straight-line mark, LXx3 the start angle, LYy3 the radius and lr the stored arc end
            // angle.
            double LXx1 = 0, LYy1 = 0, xxs = 0, yys = 0, llx = 0, lly = 0, LXx3 = 0, LYy3 = 0, lr = 0;
            // labelZ is the Z of the approach outline's first vertex, reused for the A, B and S
            // text labels. offsetDistance drives the offset loop, and ord1 is the computed start
            // angle of the current arc segment.
            double labelZ = 0, offsetDistance = 0, ord1 = 0;
            // kyori becomes the shortest measured distance from the start point to the points
            // placed by _measure. xxf/yyf hold the outline's second vertex for label B, and
            // xxf2/yyf2 hold the previous segment's end and later the last written position.
            // xx1/yy1 hold the outline's first vertex or the next lead-in start, and xx2/yy2 hold
            // the first vertex of the current polyline, used as the end of its closing segment.
            double kyori = 0, kyori1 = 0, xxf = 0, yyf = 0, xxf2 = 0, yyf2 = 0, xx1 = 0, yy1 = 0, xx2 = 0, yy2 = 0;
            // passDepth is the Z written for the current depth pass. It starts at the start height
            // and is moved by the negative step after each pass.
            double passDepth = 0;
            // lld is the index, 0 to 8, of the next field inside a nine-string record. It is never
            // reset between passes or outlines. The record lists must therefore always hold a
            // multiple of nine strings, or every later field lands in the wrong variable.
            int lld = 0;
            // headerWritten makes the program header go into the NC file once, even when several
            // outlines are processed. kka is the cutting direction, 1 for A to B and 2 for B to A.
            // lastPass lets the depth clamp at the bottom of the pass loop fire once per outline.
            int headerWritten = 0, kka = 0, lastPass = 0;
            // xx82 counts the first-branch segments handled in the current polyline. A value of
            // zero selects the branch for the first segment, which takes its angle reference from
            // vertex i and stores that vertex in xx2/yy2 as the closing point. xr1 makes the
            // capture of the label positions happen once per approach outline.
            int xx82 = 0, xr1 = 0;

            // The command works on the active document. doc, db and ed are used throughout, and
            // several transactions are opened from doc and one from db, all against the same
            // database.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // per is the approach outline while it is prepared, and later the cutting polyline
            // being picked. per2 is the approach outline pick that keeps the outer loop running.
            PromptEntityResult per, per2;
            PromptPointResult pr;

            // prtest gathers the nine-string records for all cutting polylines of one outline, in
            // cutting order. prtest1 is the per-polyline scratch list and, once selection ends,
            // the copy of prtest that every depth pass replays.
            System.Collections.Generic.List<string> prtest = new List<string>();
            System.Collections.Generic.List<string> prtest1 = new List<string>();

            // Trial gate: wkday becomes 1 only when the current year and month match one of two
            // fixed year/month pairs. For any other month the command shows the trial-expired
            // message and returns before prompting for anything or changing the drawing.
            System.DateTime NOWTIME;
            int year, month, wkday;
            NOWTIME = System.DateTime.Now;
            year = NOWTIME.Year;
            month = NOWTIME.Month;
            wkday = 0;
            if (year == 2025)
            {
                if (month == 1)
                {
                    if (wkday == 0)
                    {
                        wkday = 1;
                    }
                }
            }

            if (year == 2025)
            {
                if (month == 2)
                {
                    if (wkday == 0)
                    {
                        wkday = 1;
                    }
                }
            }

            if (wkday != 1)
            {
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
                return;
            }

            // pts is the origin picked below. Every coordinate written to the NC file is an offset
            // from it, drawing X minus pts.X and drawing Y minus pts.Y.
            Point3d pts;

            // Transactionを開始します
            using (Transaction t_2 = doc.TransactionManager.StartTransaction())
            {

                //入力座標を入力します
                ed.WriteMessage("\nループ形状の選択堀込加工プログラム");
                // Origin pick, done inside its own transaction. Cancelling it prints the prompt
                // status and ends the command.
                var pr1 = new PromptPointOptions("\n原点ポイント: ");
                PromptPointResult ppr = ed.GetPoint(pr1);
                if (ppr.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                    ppr.Value.X, ppr.Value.Y, ppr.Value.Z);

                    // The result buffer is a token list handed to acedCmd. It sets osnap to none,
                    // then places a text entity reading O at the origin with height 5 and rotation
                    // 0, so the origin is marked in the drawing. Turning object snap off first
                    // keeps the point tokens passed to this and later commands from snapping to
                    // nearby geometry.
                    using (ResultBuffer rb = new ResultBuffer())
                    {
                        rb.Add(new TypedValue((int)LispDataType.Text, "osnap"));
                        rb.Add(new TypedValue((int)LispDataType.Text, "none"));
                        rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                        //origin
                        rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ppr.Value.X, ppr.Value.Y)));
                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                        rb.Add(new TypedValue((int)LispDataType.Double, System.Convert.ToInt32(0)));
                        rb.Add(new TypedValue((int)LispDataType.Text, "O"));
                        acedCmd(rb.ResbufObject);
                    }
                    // pts is assigned only on the OK path, which is why the else branch must
                    // return: all later code reads pts without checking it.
                    pts = ppr.Value;
                    t_2.Commit();
                }
                else
                {

                    ed.WriteMessage("\nステータス {0}", ppr.Status);
                    return;
                }
            }

            // Clears every POINT entity from the drawing before any work. Later the code selects
            // all POINT entities to read the marks placed by _measure, so leftover points would be
            // counted as marks and would shift the nearest-distance result.
            TypedValue[] tvs = new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") };
            SelectionFilter sf = new SelectionFilter(tvs);
            // SelectAll with a DXF start filter of POINT returns only point entities. When there
            // are none the status is not OK and this cleanup is skipped.
            PromptSelectionResult slr = ed.SelectAll(sf);
            if (slr.Status == PromptStatus.OK)
            {
                // Get the object IDs from the selection set
                ObjectIdCollection idCol = new ObjectIdCollection(slr.Value.GetObjectIds());

                using (Transaction t_21 = doc.TransactionManager.StartTransaction())
                {
                    // Now we can iterate over it
                    foreach (ObjectId id in idCol)
                    {
                        //図形の頂点を取得
                        using (Entity entity = t_21.GetObject(id, OpenMode.ForWrite) as Entity)
                        {
                            Point3dCollection pnts = new Point3dCollection();
                            entity.GetStretchPoints(pnts);

                            // Each point is reopened for write and erased. The transaction is
                            // committed afterwards, so the erasures are kept.
                            t_21.GetObject(id, OpenMode.ForWrite).Erase();
                        }

                    }

                    t_21.Commit();
                }
            }

            ed.SelectImplied();


            PromptFileNameResult pfnr;

            // GetFileNameForOpen is used only to get a path. The file itself is created, or
            // overwritten, later by StreamWriter.
            pfnr = ed.GetFileNameForOpen("NCデータ作成ファイルを記入");
            ed.WriteMessage("\nﾌｧｲﾙ名： {0}", pfnr.StringResult);
            overwriteDialog.testData111 = pfnr.StringResult;
            // The existence check runs before the status test. An existing file brings up the
            // Form6 confirmation, where Cancel ends the command and any other result continues, so
            // the file will be overwritten.
            if ((File.Exists(pfnr.StringResult)))
            {

                if (Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
                {
                    ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                    return;
                }

            }

            // If the file prompt was not OK, everything below is skipped and only the closing
            // messages at the end run.
            if (pfnr.Status == PromptStatus.OK)
            {
                ed.WriteMessage("\n結果は {0} です", pfnr.StringResult);

                // The settings summary goes next to the NC file with .txt appended to the full
                // name. For example, a chosen name part.nc gives part.nc.txt.
                string settingsFileName = pfnr.StringResult + ".txt";

                // The following prompts share one shape: the value is echoed, stored in Form5 as a
                // string with three decimals, and a non-OK status ends the command. Feed rate and
                // spindle speed are integers, so their stored strings look like 1200.000.
                PromptIntegerOptions pio1 = new PromptIntegerOptions("\n工具送り速度は:");
                PromptIntegerResult pir1 = ed.GetInteger(pio1);
                if (pir1.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", pir1.Value);
                    ff5.testData1 = pir1.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", pir1.Status);
                    return;
                }

                // Spindle speed is later written as S followed by the value rounded to a whole
                // number, after M03 in the header.
                PromptIntegerOptions pio2 = new PromptIntegerOptions("\n工具回転数は:");
                PromptIntegerResult pir2 = ed.GetInteger(pio2);
                if (pir2.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", pir2.Value);
                    ff5.testData2 = pir2.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", pir2.Status);
                    return;
                }


                // Rapid height is the safe Z used in the G92/G00 header and for the retract after
                // every depth pass.
                PromptDoubleOptions pio3 = new PromptDoubleOptions("\n早送り高さは:");
                PromptDoubleResult pir3 = ed.GetDouble(pio3);
                if (pir3.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", pir3.Value);
                    ff5.testData3 = pir3.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", pir3.Status);
                    return;
                }

                // Start and end heights bound the depth loop. The first pass is cut at the start
                // height, and passes continue while the depth is at or above the end height.
                PromptDoubleOptions pio4 = new PromptDoubleOptions("\n加工開始高さは:");
                PromptDoubleResult pir4 = ed.GetDouble(pio4);
                if (pir4.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", pir4.Value);
                    ff5.testData4 = pir4.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", pir4.Status);
                    return;
                }

                PromptDoubleOptions pio5 = new PromptDoubleOptions("\n加工終了高さは:");
                PromptDoubleResult pir5 = ed.GetDouble(pio5);
                if (pir5.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", pir5.Value);
                    ff5.testData5 = pir5.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", pir5.Status);
                    return;
                }

                // The step must be negative because it is added to the depth after each pass. This
                // is checked only after the dialog.
                PromptDoubleOptions pio6 = new PromptDoubleOptions("\n加工ｽﾃｯﾌﾟは:");
                PromptDoubleResult pir6 = ed.GetDouble(pio6);
                if (pir6.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", pir6.Value);
                    ff5.testData6 = pir6.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", pir6.Status);
                    return;
                }




                // The coordinate-system point is picked with a dashed rubber band from the origin.
                // Its offset from the origin becomes the G92 position: origin (100,50) and pick
                // (90,40) give X-10.000 Y-10.000. The echo prints the rapid height as Z, not the
                // picked Z.
                PromptPointOptions pr2 = new PromptPointOptions("\n座標系設定ポイント: ");
                pr2.BasePoint = pts;
                pr2.UseBasePoint = true;
                pr2.UseDashedLine = true;
                PromptPointResult ppr4 = ed.GetPoint(pr2);
                if (ppr4.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                    ppr4.Value.X, ppr4.Value.Y, pir3.Value);
                    ff5.testData7 = (ppr4.Value.X - pts.X).ToString("0.000");
                    ff5.testData8 = (ppr4.Value.Y - pts.Y).ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", ppr4.Status);
                    return;
                }

                // Offset spacing is both the _measure interval along the approach outline and the
                // distance between successive offsets of it.
                PromptDoubleOptions pio7 = new PromptDoubleOptions("\nｵﾌｾｯﾄ間隔は:");
                PromptDoubleResult pir7 = ed.GetDouble(pio7);
                if (pir7.Status == PromptStatus.OK)
                {
                    ff5.testData9 = pir7.Value.ToString("0.000");
                    ed.WriteMessage("\n結果は {0} です", pir7.Value);

                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", pir7.Status);
                    return;
                }



                // Compensation mode 0, 1 or 2 selects G40, G41 or G42 on the first feed move of
                // each pass. It is read as a double, so a value like 1.5 gets past the prompt; the
                // check below rejects anything that is not exactly 0, 1 or 2.
                PromptDoubleOptions pio8 = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                PromptDoubleResult pir8 = ed.GetDouble(pio8);
                if (pir8.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n工具径補正は{0}", pir8.Value);
                    ff5.testData10 = pir8.Value.ToString();
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", pir8.Status);
                    return;
                }
                // This range test uses the raw double, so non-integer input ends the command
                // before Form5 is shown.
                if (pir8.Value != 0 && pir8.Value != 1 && pir8.Value != 2)
                {
                    ed.WriteMessage("\n入力値が範囲外です、中断します");
                    return;
                }

                // Only an OK from Form5 continues. Values are parsed back from the dialog strings
                // with double.Parse and int.Parse, which throw on text that is not a number in the
                // current culture. The compensation field must parse as an integer, so an edit
                // such as 1.0 would throw.
                if (Application.ShowModalDialog(ff5) == System.Windows.Forms.DialogResult.OK)
                {


                    double feedRate, spindleSpeed, rapidHeight, startHeight, endHeight, depthStep, offsetSpacing;
                    int ssss10;

                    feedRate = double.Parse(ff5.testData1);
                    spindleSpeed = double.Parse(ff5.testData2);
                    rapidHeight = double.Parse(ff5.testData3);
                    startHeight = double.Parse(ff5.testData4);
                    endHeight = double.Parse(ff5.testData5);
                    depthStep = double.Parse(ff5.testData6);
                    offsetSpacing = double.Parse(ff5.testData9);
                    double.Parse(ff5.testData7);
                    double.Parse(ff5.testData8);
                    double.Parse(ff5.testData3);
                    ssss10 = int.Parse(ff5.testData10);
                    // A step of zero or more would never lower the depth, so the pass loop could
                    // not get below the end height. This check and the spacing check below both
                    // run before any file is written.
                    if (depthStep >= 0)
                    {
                        ed.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します");
                        return;
                    }
                    // A zero or negative spacing would keep the offset distance from ever dropping
                    // to zero, so the offset loop further down could not end. Such values are
                    // rejected here.
                    if (offsetSpacing <= 0)
                    {
                        ed.WriteMessage("\nｵﾌｾｯﾄ間隔はプラスの値を入力してください、中断します");
                        return;
                    }

                    // Writes a readable summary of the parameters, one name=value line each. The
                    // file is overwritten each run and closed before geometry selection starts.
                    System.IO.StreamWriter sw1 = new System.IO.StreamWriter(settingsFileName);

                    sw1.WriteLine("NCﾃﾞｰﾀ名=" + pfnr.StringResult);
                    sw1.WriteLine("");
                    sw1.WriteLine("工具送り速度=" + feedRate.ToString());
                    sw1.WriteLine("工具回転数=" + spindleSpeed.ToString());
                    sw1.WriteLine("早送り高さ=" + rapidHeight.ToString());
                    sw1.WriteLine("加工開始高さ=" + startHeight.ToString());
                    sw1.WriteLine("加工終了高さ=" + endHeight.ToString());
                    sw1.WriteLine("加工ｽﾃｯﾌﾟ=" + depthStep.ToString());
                    sw1.WriteLine("");
                    sw1.WriteLine("座標系設定 X=" + (ppr4.Value.X - pts.X).ToString("0.000"));
                    sw1.WriteLine("座標系設定 Y=" + (ppr4.Value.Y - pts.Y).ToString("0.000"));
                    sw1.WriteLine("ｵﾌｾｯﾄ間隔=" + (offsetSpacing).ToString("0.000"));
                    sw1.WriteLine("");

                    // Only 0, 1 and 2 reach this point, so exactly one compensation line is
                    // written.
                    if (ssss10 == 0)
                    {
                        sw1.WriteLine("工具径補正　G40");
                    }
                    if (ssss10 == 1)
                    {
                        sw1.WriteLine("工具径補正　G41");
                    }
                    if (ssss10 == 2)
                    {
                        sw1.WriteLine("工具径補正　G42");
                    }

                    sw1.WriteLine("");



                    sw1.Close();

                    // The first approach outline must be a lightweight polyline (DXF name
                    // LWPOLYLINE). Any other pick ends the command before the NC file is opened,
                    // so no NC file is created in that case.
                    PromptEntityOptions peo2 = new PromptEntityOptions("\nポリラインを選択:");
                    per2 = ed.GetEntity(peo2);
                    if (per2.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", per2.Status);
                        return;
                    }
                    ed.WriteMessage("\n図形は: {0}", per2.ObjectId.ObjectClass.DxfName);

                    // The DXF class name is compared as an exact string. Old-style 2D or 3D
                    // polylines have other names and are refused.
                    if (per2.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                    {
                        ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                        return;
                    }

                    // The NC file is opened once and stays open across all outlines. The header is
                    // written on the first outline and the M05/M09/M30 trailer after the last. A
                    // return inside this block still closes the writer through using, but then no
                    // trailer is written.
                    using (StreamWriter sw = new StreamWriter(pfnr.StringResult))
                    {

                        // Each round of this loop handles one approach outline: preparing it,
                        // picking direction and start, optional offsets, picking the cutting
                        // polylines and writing all depth passes. The loop continues while the
                        // pick at the end of the round is a lightweight polyline.
                        while (per2.Status == PromptStatus.OK && per2.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                        {

                            // Transactionを開始します
                            using (Transaction t_3 = doc.TransactionManager.StartTransaction())
                            {

                                // アプローチ
                                pr = ed.GetPoint("\nアプローチポイントは：");

                                // Cancelling the approach point ends the command. Any NC lines
                                // already written stay in the file.
                                if (pr.Status != PromptStatus.OK)
                                {
                                    return;
                                }
                                // The token list switches to the top view and draws a circle of
                                // radius 0.04 centred on the approach point. It then zooms to that
                                // last object and runs trim with the circle as the only cutting
                                // edge, picking at the approach point, which cuts a short gap into
                                // the outline there. zoom P restores the previous view.
                                using (ResultBuffer rb = new ResultBuffer())
                                {
                                    rb.Add(new TypedValue((int)LispDataType.Text, "_view"));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "_top"));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "circle"));
                                    //origin
                                    rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(pr.Value.X, pr.Value.Y, pr.Value.Z)));
                                    rb.Add(new TypedValue((int)LispDataType.Double, 0.04));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "zoom"));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "O"));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "L"));
                                    rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "trim"));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "L"));
                                    rb.Add(new TypedValue((int)LispDataType.Text, ""));

                                    //origin
                                    rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(pr.Value.X, pr.Value.Y, pr.Value.Z)));

                                    rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "zoom"));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "P"));
                                    acedCmd(rb.ResbufObject);
                                }

                                // per takes the approach outline so that the later _measure and
                                // _offset calls act on it. The outline is opened here, after the
                                // trim has run.
                                per = per2;
                                Polyline currentPoly = t_3.GetObject(per.ObjectId, OpenMode.ForRead) as Polyline;

                                xr1 = 0;
                                // If the object does not open as a Polyline, the vertex scan and
                                // labels are skipped and t_3 is disposed without Commit.
                                if (currentPoly != null)
                                {

                                    // Walks every vertex and builds a nine-string record per
                                    // segment, the same layout the cutting-polyline scan builds.
                                    // On the first vertex it also stores vertex 0 and vertex 1 as
                                    // the A and B label positions. Reading vertex i+1 there
                                    // requires the polyline to have at least two vertices.
                                    int kcnt = currentPoly.NumberOfVertices;
                                    for (int i = (0); i <= (kcnt - 1); i++)
                                    {
                                        if (xr1 == 0)
                                        {
                                            xx1 = currentPoly.GetPoint3dAt(i).X;
                                            yy1 = currentPoly.GetPoint3dAt(i).Y;
                                            xxf = currentPoly.GetPoint3dAt(i + 1).X;
                                            yyf = currentPoly.GetPoint3dAt(i + 1).Y;

                                            labelZ = currentPoly.GetPoint3dAt(i).Z;
                                            xr1 = 1;
                                        }

                                        // xx82 is non-zero for every segment after the first.
                                        // Those segments take their angle reference from the
                                        // previous segment's end, xxf2/yyf2, which for a connected
                                        // polyline is vertex i.
                                        if (xx82 != 0)
                                        {
                                            // GetArcSegmentAt is called for every segment,
                                            // straight or curved. The test below decides which
                                            // record layout is used: an arc of radius 1 centred at
                                            // (0,0) is encoded as a straight segment.
                                            CircularArc3d arc21 = currentPoly.GetArcSegmentAt(i);

                                            // ccp is the point Polar2Points returns for angle 0
                                            // and distance 10 from the centre. The vector to it is
                                            // the fixed reference against which the start angle is
                                            // measured.
                                            Point2d ccp = Polar2Points(new Point2d(arc21.Center.X, arc21.Center.Y), 0, 10);

                                            //ccpと中心を結ぶ線
                                            Vector2d vct1 = new Point2d(arc21.Center.X, arc21.Center.Y).GetVectorTo(ccp);

                                            //前回終点と中心を結ぶ線
                                            Vector2d vct2 = new Point2d(arc21.Center.X, arc21.Center.Y).GetVectorTo(new Point2d(xxf2, yyf2));

                                            // GetAngleTo returns the unsigned angle between the
                                            // vectors, from 0 to pi. When the start point is at or
                                            // below the centre height, it is replaced by 6.28318
                                            // minus itself to give a full-turn value. For example,
                                            // an unsigned 1.5708 with the point below the centre
                                            // becomes 4.71238, while a point above the centre
                                            // keeps 1.5708.
                                            ord1 = vct1.GetAngleTo(vct2);

                                            //中心高さで、上下になる
                                            if (yyf2 - arc21.Center.Y <= 0)
                                            {
                                                ord1 = 6.28318 - ord1;
                                            }

                                            if (yyf2 - arc21.Center.Y > 0 && ord1 > 3.14159)
                                            {
                                                ord1 = 6.28318 - ord1;
                                            }

                                            Point2d pcm = Polar2Points(new Point2d(arc21.Center.X, arc21.Center.Y), (ord1 + arc21.EndAngle), arc21.Radius);

                                            // Straight-segment record: end X/Y, start X/Y, then
                                            // 9999.999 twice as the straight-line mark, then three
                                            // fields that are 0.001 on the polyline's last vertex
                                            // and 0.000 otherwise. On the last vertex the end is
                                            // xx2/yy2, vertex 0, so the record closes the loop.
                                            // The replay loop tests these exact marker values
                                            // after parsing them back.
                                            if (arc21.Radius == 1 && arc21.Center.X == 0 && arc21.Center.Y == 0)
                                            {

                                                if (i == (kcnt - 1))
                                                {
                                                    prtest.Add(xx2.ToString("0.000"));
                                                    prtest.Add(yy2.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    prtest.Add(currentPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    prtest.Add(currentPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }

                                                prtest.Add(currentPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                prtest.Add(currentPoly.GetPoint3dAt(i).Y.ToString("0.000"));
                                                prtest.Add("9999.999");
                                                prtest.Add("9999.999");

                                                if (i == (kcnt - 1))
                                                {
                                                    prtest.Add("0.001");
                                                    prtest.Add("0.001");
                                                    prtest.Add("0.001");
                                                }
                                                else
                                                {
                                                    prtest.Add("0.000");
                                                    prtest.Add("0.000");
                                                    prtest.Add("0.000");
                                                }
                                            }
                                            else
                                            {
                                                // Arc record: end X/Y, start X/Y, centre X/Y, start
                                                // angle ord1, radius and the arc's EndAngle, all
                                                // rounded to three decimals. Every record is exactly
                                                // nine strings, and the field counter lld relies on
                                                // that.
                                                if (i == (kcnt - 1))
                                                {
                                                    prtest.Add(xx2.ToString("0.000"));
                                                    prtest.Add(yy2.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    prtest.Add(currentPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    prtest.Add(currentPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }

                                                prtest.Add(currentPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                prtest.Add(currentPoly.GetPoint3dAt(i).Y.ToString("0.000"));
                                                prtest.Add(arc21.Center.X.ToString("0.000"));
                                                prtest.Add(arc21.Center.Y.ToString("0.000"));
                                                prtest.Add(ord1.ToString("0.000"));
                                                prtest.Add(arc21.Radius.ToString("0.000"));
                                                prtest.Add(arc21.EndAngle.ToString("0.000"));
                                            }

                                        }
                                        else
                                        {
                                            // First segment of the polyline: same encoding, but
                                            // the angle reference is vertex i itself because no
                                            // previous segment end exists yet.
                                            CircularArc3d arc21 = currentPoly.GetArcSegmentAt(i);

                                            Point2d ccp = Polar2Points(new Point2d(arc21.Center.X, arc21.Center.Y), 0, 10);

                                            //ccpと中心を結ぶ線
                                            Vector2d vct1 = new Point2d(arc21.Center.X, arc21.Center.Y).GetVectorTo(ccp);

                                            // vct2 runs from the arc centre to this segment's
                                            // start vertex, so ord1 becomes the angle of the
                                            // segment start as seen from the centre.
                                            Vector2d vct2 = new Point2d(arc21.Center.X, arc21.Center.Y).GetVectorTo(new Point2d(currentPoly.GetPoint3dAt(i).X, currentPoly.GetPoint3dAt(i).Y));

                                            ord1 = vct1.GetAngleTo(vct2);

                                            //中心高さで、上下になる
                                            if (currentPoly.GetPoint3dAt(i).Y - arc21.Center.Y <= 0)
                                            {
                                                ord1 = 6.28318 - ord1;
                                            }

                                            if (currentPoly.GetPoint3dAt(i).Y - arc21.Center.Y > 0 && ord1 > 3.14159)
                                            {
                                                ord1 = 6.28318 - ord1;
                                            }

                                            Point2d pcm = Polar2Points(new Point2d(arc21.Center.X, arc21.Center.Y), (ord1 + arc21.EndAngle), arc21.Radius);

                                            if (arc21.Radius == 1 && arc21.Center.X == 0 && arc21.Center.Y == 0)
                                            {

                                                if (i == (kcnt - 1))
                                                {
                                                    prtest.Add(xx2.ToString("0.000"));
                                                    prtest.Add(yy2.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    prtest.Add(currentPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    prtest.Add(currentPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }


                                                prtest.Add(currentPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                prtest.Add(currentPoly.GetPoint3dAt(i).Y.ToString("0.000"));
                                                prtest.Add("9999.999");
                                                prtest.Add("9999.999");
                                                if (i == (kcnt - 1))
                                                {
                                                    prtest.Add("0.001");
                                                    prtest.Add("0.001");
                                                    prtest.Add("0.001");
                                                }
                                                else
                                                {
                                                    prtest.Add("0.000");
                                                    prtest.Add("0.000");
                                                    prtest.Add("0.000");
                                                }
                                            }
                                            else
                                            {
                                                if (i == (kcnt - 1))
                                                {
                                                    prtest.Add(xx2.ToString("0.000"));
                                                    prtest.Add(yy2.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    prtest.Add(currentPoly.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    prtest.Add(currentPoly.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }

                                                prtest.Add(currentPoly.GetPoint3dAt(i).X.ToString("0.000"));
                                                prtest.Add(currentPoly.GetPoint3dAt(i).Y.ToString("0.000"));
                                                prtest.Add(arc21.Center.X.ToString("0.000"));
                                                prtest.Add(arc21.Center.Y.ToString("0.000"));
                                                prtest.Add(ord1.ToString("0.000"));
                                                prtest.Add(arc21.Radius.ToString("0.000"));
                                                prtest.Add(arc21.EndAngle.ToString("0.000"));
                                            }

                                            // Only the first segment stores its start vertex in
                                            // xx2/yy2, which later supplies the end of the closing
                                            // segment. Incrementing xx82 sends every later segment
                                            // of this polyline to the other branch.
                                            xx2 = currentPoly.GetPoint3dAt(i).X;
                                            yy2 = currentPoly.GetPoint3dAt(i).Y;
                                            xx82 = xx82 + 1;
                                        }

                                        // xxf2/yyf2 keep this segment's end as the next
                                        // iteration's angle reference. On the last vertex there is
                                        // no next vertex, so the vertex itself is kept.
                                        if (i == (kcnt - 1))
                                        {
                                            xxf2 = currentPoly.GetPoint3dAt(i).X;
                                            yyf2 = currentPoly.GetPoint3dAt(i).Y;
                                        }
                                        else
                                        {
                                            xxf2 = currentPoly.GetPoint3dAt(i + 1).X;
                                            yyf2 = currentPoly.GetPoint3dAt(i + 1).Y;
                                        }


                                    }

                                    // Places text A at the outline's first vertex and B at its
                                    // second, both at the outline's Z with height 5. These are the
                                    // two points the direction prompt refers to.
                                    using (ResultBuffer rb = new ResultBuffer())
                                    {
                                        rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(xx1, yy1, labelZ)));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "A"));


                                        rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(xxf, yyf, labelZ)));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                        rb.Add(new TypedValue((int)LispDataType.Double, (int)System.Convert.ToInt32(0)));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "B"));
                                        acedCmd(rb.ResbufObject);

                                    }

                                    t_3.Commit();
                                }
                            }



                            // Transactionを開始します
                            using (Transaction t_4 = doc.TransactionManager.StartTransaction())
                            {

                                //加工方向
                                PromptDoubleOptions pio11 = new PromptDoubleOptions("\nアプローチはA点, 加工方向は < (A→B)--1 or (B→A)--2 >:");
                                // Direction prompt. On an OK status one U (undo) step is sent
                                // through acedCmd at once, before the value's range is checked.
                                PromptDoubleResult pir11 = ed.GetDouble(pio11);

                                if (pir11.Status == PromptStatus.OK)
                                {
                                    // 1 means A to B, and 2 means B to A. Any other value ends
                                    // the command below.
                                    kka = (int)(pir11.Value);
                                    ed.WriteMessage("\n加工方向は {0} です", pir11.Value);
                                    using (ResultBuffer rb = new ResultBuffer())
                                    {
                                        rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                                        acedCmd(rb.ResbufObject);
                                    }
                                }
                                else
                                {

                                    ed.WriteMessage("\nステータス {0}", pir11.Status);
                                    return;
                                }
                                // The range check uses the raw double, not kka. For example, 1.5
                                // would give kka 1 but is still rejected here.
                                if (pir11.Value != 1 && pir11.Value != 2)
                                {
                                    ed.WriteMessage("\n入力値が範囲外です、中断します");
                                    return;
                                }


                                //スタートポイント
                                var pr111 = new PromptPointOptions("\nスタートポイントは: ");
                                // The start point is where cutting begins. It becomes the first
                                // lead-in position, through xx1/yy1 once this transaction ends. It
                                // is also the side pick for _offset, and its distance to the
                                // measured points sets how far offsets go.
                                PromptPointResult ppr11 = ed.GetPoint(pr111);

                                if (ppr11.Status == PromptStatus.OK)
                                {
                                    ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                                    ppr11.Value.X, ppr11.Value.Y, ppr11.Value.Z);

                                }
                                else
                                {

                                    ed.WriteMessage("\nステータス {0}", ppr11.Status);
                                    return;
                                }


                                // Labels the start point S at the outline's Z. It then runs
                                // _measure on the approach outline with the offset spacing as the
                                // interval, placing POINT entities along it; the next SelectAll
                                // picks these up.
                                using (ResultBuffer rb = new ResultBuffer())
                                {
                                    rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                    rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(ppr11.Value.X, ppr11.Value.Y, labelZ)));
                                    rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                    rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "S"));
                                    rb.Add(new TypedValue((int)LispDataType.Text, "_measure"));
                                    rb.Add(new TypedValue((int)LispDataType.ObjectId, per.ObjectId));
                                    rb.Add(new TypedValue((int)LispDataType.Double, offsetSpacing));
                                    acedCmd(rb.ResbufObject);
                                }


                                // Finds the smallest planar distance, ignoring Z, from the start
                                // point to any POINT in the drawing. kyori is set to 10000 first
                                // only when points were found. If none were, it keeps its value
                                // from the previous outline (0 on the first), and then the offset
                                // loop below draws nothing.
                                TypedValue[] tvs1 = new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") };
                                SelectionFilter sf1 = new SelectionFilter(tvs1);
                                PromptSelectionResult slr1 = ed.SelectAll(sf1);

                                // Reset so that the next polyline scan starts in the first-segment
                                // branch.
                                xx82 = 0;
                                if (slr1.Status == PromptStatus.OK)
                                {

                                    // Get the object IDs from the selection set
                                    ObjectIdCollection idCol1 = new ObjectIdCollection(slr1.Value.GetObjectIds());

                                    // Transactionを開始します
                                    using (Transaction t_6 = doc.TransactionManager.StartTransaction())
                                    {

                                        kyori = 10000;
                                        foreach (ObjectId id1 in idCol1)
                                        {
                                            using (Entity entity = t_6.GetObject(id1, OpenMode.ForWrite) as Entity)
                                            {
                                                Point3dCollection pnts = new Point3dCollection();
                                                entity.GetStretchPoints(pnts);
                                                foreach (Point3d pntt in pnts)
                                                {
                                                    kyori1 = new Point3d(ppr11.Value.X, ppr11.Value.Y, 0).DistanceTo(new Point3d(pntt.X, pntt.Y, 0));
                                                    if (kyori1 <= kyori)
                                                    {
                                                        kyori = kyori1;
                                                    }
                                                }

                                                // These points are erased inside t_6, which is
                                                // disposed without Commit. The second SelectAll
                                                // below erases them again in a committed
                                                // transaction, so they do not carry into the next
                                                // outline.
                                                t_6.GetObject(id1, OpenMode.ForWrite).Erase();
                                            }

                                        }
                                    }
                                }



                                TypedValue[] tvs2 = new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") };
                                SelectionFilter sf2 = new SelectionFilter(tvs2);
                                PromptSelectionResult slr2 = ed.SelectAll(sf2);

                                if (slr2.Status == PromptStatus.OK)
                                {

                                    // Get the object IDs from the selection set
                                    ObjectIdCollection idCol2 = new ObjectIdCollection(slr2.Value.GetObjectIds());

                                    using (Transaction t_7 = doc.TransactionManager.StartTransaction())
                                    {
                                        // Now we can iterate over it
                                        foreach (ObjectId id3 in idCol2)
                                        {
                                            using (Entity entity = t_7.GetObject(id3, OpenMode.ForWrite) as Entity)
                                            {
                                                Point3dCollection pnts2 = new Point3dCollection();
                                                entity.GetStretchPoints(pnts2);

                                                t_7.GetObject(id3, OpenMode.ForWrite).Erase();
                                            }
                                        }

                                        t_7.Commit();
                                    }
                                }

                                // Sends one more U (undo) step through acedCmd after the point
                                // cleanup.
                                using (ResultBuffer rb = new ResultBuffer())
                                {
                                    rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                                    acedCmd(rb.ResbufObject);
                                }

                                // Offset prompt: 1 draws offsets of the approach outline toward
                                // the side of the start point. Any other value, including 2, skips
                                // them, and the value is not range-checked.
                                PromptDoubleOptions pio22 = new PromptDoubleOptions("\n加工ﾗｲﾝのｵﾌｾｯﾄは <Yes--1 or No--2 >:");
                                PromptDoubleResult pir22 = ed.GetDouble(pio22);

                                if (pir22.Status == PromptStatus.OK)
                                {
                                    kka = (int)(pir11.Value);
                                    ed.WriteMessage("\nｵﾌｾｯﾄは {0} です", pir22.Value);

                                }
                                else
                                {
                                    ed.WriteMessage("\nステータス {0}", pir22.Status);
                                    return;
                                }



                                // Offsets are drawn at kyori - 0.01, then at kyori - spacing,
                                // kyori - 2 × spacing and so on while the distance stays above
                                // zero. Example: kyori 12.3 and spacing 5 give offsets at 12.29,
                                // 7.3 and 2.3, and then -2.7 stops the loop. The +0.01 after the
                                // first offset puts later distances back on whole spacings from
                                // kyori.
                                if (pir22.Value == 1)
                                {
                                    offsetDistance = kyori - 0.01;
                                    while (0 < offsetDistance)
                                    {
                                        using (ResultBuffer rb = new ResultBuffer())
                                        {
                                            // Each _offset call gets the distance, the approach
                                            // outline and the start point as the side pick, then
                                            // an empty token to end the command.
                                            rb.Add(new TypedValue((int)LispDataType.Text, "_offset"));
                                            rb.Add(new TypedValue((int)LispDataType.Double, offsetDistance));
                                            rb.Add(new TypedValue((int)LispDataType.ObjectId, per.ObjectId));
                                            rb.Add(new TypedValue((int)LispDataType.Point3d, ppr11.Value));
                                            rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                            acedCmd(rb.ResbufObject);
                                        }
                                        if (offsetDistance == (kyori - 0.01))
                                        {
                                            offsetDistance = offsetDistance + 0.01;
                                        }
                                        offsetDistance = offsetDistance - offsetSpacing;
                                    }

                                }



                                // After the commit, xx1/yy1 take the start point, so the lead-in
                                // record of the first cutting polyline begins there.
                                t_4.Commit();
                                xx1 = ppr11.Value.X;
                                yy1 = ppr11.Value.Y;

                            }

                            // Transactionを開始します
                            using (Transaction t_5 = db.TransactionManager.StartTransaction())
                            {


                                // prtest is cleared so that only the cutting polylines picked
                                // below go into the list that is replayed.
                                prtest.Clear();

                                // classGetEnt prompts with the given text and exposes the pick
                                // through GetEnt. A non-OK status ends the command, and so does a
                                // pick that is not a lightweight polyline.
                                var gete = new classGetEnt("\n加工のポリラインを選択:");
                                per = gete.GetEnt;
                                if (per.Status != PromptStatus.OK)
                                {
                                    ed.WriteMessage("\nステータス {0}", per.Status);
                                    return;
                                }


                                ed.WriteMessage("\n図形は: {0}", per.ObjectId.ObjectClass.DxfName);

                                if (per.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                                {
                                    ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                    return;
                                }

                                // Each picked cutting polyline is set to colour index 3 as a mark
                                // in the drawing, encoded into records and appended to prtest. The
                                // loop ends when a pick is cancelled or is not a lightweight
                                // polyline.
                                while (per.Status == PromptStatus.OK && per.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                                {
                                    xx82 = 0;

                                    Polyline currentPoly2 = t_5.GetObject(per.ObjectId, OpenMode.ForRead) as Polyline;

                                    // UpgradeOpen and DowngradeOpen switch the read-opened
                                    // polyline to write only for the colour change.
                                    currentPoly2.UpgradeOpen();
                                    currentPoly2.ColorIndex = 3;
                                    currentPoly2.DowngradeOpen();

                                    if (per.Status == PromptStatus.OK)
                                    {


                                        //加工方向に向けた座標
                                        if (kka == 1)
                                        {
                                            prtest1.Add(currentPoly2.GetPoint3dAt(0).X.ToString("0.000"));
                                            prtest1.Add(currentPoly2.GetPoint3dAt(0).Y.ToString("0.000"));
                                            prtest1.Add(xx1.ToString("0.000"));
                                            prtest1.Add(yy1.ToString("0.000"));
                                            prtest1.Add("9999.999");
                                            prtest1.Add("9999.999");
                                            prtest1.Add("0.000");
                                            prtest1.Add("0.000");
                                            prtest1.Add("0.000");
                                        }
                                        else
                                        {
                                            // For direction 2 the lead-in is stored in reversed
                                            // field order with start and end also exchanged. After
                                            // the parser's direction-2 swap it therefore still
                                            // moves from xx1/yy1 to vertex 0, the same as
                                            // direction 1.
                                            prtest1.Add("0.000");
                                            prtest1.Add("0.000");
                                            prtest1.Add("0.000");
                                            prtest1.Add("9999.999");
                                            prtest1.Add("9999.999");
                                            prtest1.Add(currentPoly2.GetPoint3dAt(0).Y.ToString("0.000"));
                                            prtest1.Add(currentPoly2.GetPoint3dAt(0).X.ToString("0.000"));
                                            prtest1.Add(yy1.ToString("0.000"));
                                            prtest1.Add(xx1.ToString("0.000"));
                                        }

                                        prtest.AddRange(prtest1);
                                        prtest1.Clear();

                                        // Same segment encoding as the approach scan, but into
                                        // prtest1, so that the whole polyline can be reversed as
                                        // one block for direction 2.
                                        for (int i = (0); i <= (currentPoly2.NumberOfVertices - 1); i++)
                                        {

                                            // As in the approach scan, segments after the first
                                            // take their angle reference from the previous
                                            // segment's end in xxf2/yyf2.
                                            if (xx82 != 0)
                                            {
                                                CircularArc3d arc21 = currentPoly2.GetArcSegmentAt(i);

                                                Point2d ccp = Polar2Points(new Point2d(arc21.Center.X, arc21.Center.Y), 0, 10);

                                                //ccpと中心を結ぶ線
                                                Vector2d vct1 = new Point2d(arc21.Center.X, arc21.Center.Y).GetVectorTo(ccp);

                                                //前回終点と中心を結ぶ線
                                                Vector2d vct2 = new Point2d(arc21.Center.X, arc21.Center.Y).GetVectorTo(new Point2d(xxf2, yyf2));

                                                ord1 = vct1.GetAngleTo(vct2);

                                                //中心高さで、上下になる
                                                if (yyf2 - arc21.Center.Y <= 0)
                                                {
                                                    ord1 = 6.28318 - ord1;
                                                }

                                                if (yyf2 - arc21.Center.Y > 0 && ord1 > 3.14159)
                                                {
                                                    ord1 = 6.28318 - ord1;
                                                }

                                                Point2d pcm = Polar2Points(new Point2d(arc21.Center.X, arc21.Center.Y), (ord1 + arc21.EndAngle), arc21.Radius);

                                                if (arc21.Radius == 1 && arc21.Center.X == 0 && arc21.Center.Y == 0)
                                                {

                                                    if (i == (currentPoly2.NumberOfVertices - 1))
                                                    {
                                                        prtest1.Add(xx2.ToString("0.000"));
                                                        prtest1.Add(yy2.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        prtest1.Add(currentPoly2.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        prtest1.Add(currentPoly2.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }

                                                    prtest1.Add(currentPoly2.GetPoint3dAt(i).X.ToString("0.000"));
                                                    prtest1.Add(currentPoly2.GetPoint3dAt(i).Y.ToString("0.000"));
                                                    prtest1.Add("9999.999");
                                                    prtest1.Add("9999.999");
                                                    if (i == (currentPoly2.NumberOfVertices - 1))
                                                    {
                                                        prtest1.Add("0.001");
                                                        prtest1.Add("0.001");
                                                        prtest1.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        prtest1.Add("0.000");
                                                        prtest1.Add("0.000");
                                                        prtest1.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    if (i == (currentPoly2.NumberOfVertices - 1))
                                                    {
                                                        prtest1.Add(xx2.ToString("0.000"));
                                                        prtest1.Add(yy2.ToString("0.000"));
                                                    }
                                                    else
                                                    {

                                                        prtest1.Add(currentPoly2.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        prtest1.Add(currentPoly2.GetPoint3dAt(i + 1).Y.ToString("0.000"));

                                                    }


                                                    prtest1.Add(currentPoly2.GetPoint3dAt(i).X.ToString("0.000"));
                                                    prtest1.Add(currentPoly2.GetPoint3dAt(i).Y.ToString("0.000"));
                                                    prtest1.Add(arc21.Center.X.ToString("0.000"));
                                                    prtest1.Add(arc21.Center.Y.ToString("0.000"));
                                                    prtest1.Add(ord1.ToString("0.000"));
                                                    prtest1.Add(arc21.Radius.ToString("0.000"));
                                                    prtest1.Add(arc21.EndAngle.ToString("0.000"));
                                                }

                                            }
                                            else
                                            {
                                                CircularArc3d arc21 = currentPoly2.GetArcSegmentAt(i);

                                                Point2d ccp = Polar2Points(new Point2d(arc21.Center.X, arc21.Center.Y), 0, 10);

                                                //ccpと中心を結ぶ線
                                                Vector2d vct1 = new Point2d(arc21.Center.X, arc21.Center.Y).GetVectorTo(ccp);

                                                // The first segment measures its start angle from
                                                // its own start vertex, since xxf2/yyf2 still hold
                                                // values from the previous polyline.
                                                Vector2d vct2 = new Point2d(arc21.Center.X, arc21.Center.Y).GetVectorTo(new Point2d(currentPoly2.GetPoint3dAt(i).X, currentPoly2.GetPoint3dAt(i).Y));

                                                ord1 = vct1.GetAngleTo(vct2);

                                                //中心高さで、上下になる
                                                if (currentPoly2.GetPoint3dAt(i).Y - arc21.Center.Y <= 0)
                                                {
                                                    ord1 = 6.28318 - ord1;
                                                }

                                                if (currentPoly2.GetPoint3dAt(i).Y - arc21.Center.Y > 0 && ord1 > 3.14159)
                                                {
                                                    ord1 = 6.28318 - ord1;
                                                }

                                                Point2d pcm = Polar2Points(new Point2d(arc21.Center.X, arc21.Center.Y), (ord1 + arc21.EndAngle), arc21.Radius);

                                                if (arc21.Radius == 1 && arc21.Center.X == 0 && arc21.Center.Y == 0)
                                                {
                                                    if (i == (currentPoly2.NumberOfVertices - 1))
                                                    {
                                                        prtest1.Add(xx2.ToString("0.000"));
                                                        prtest1.Add(yy2.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        prtest1.Add(currentPoly2.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        prtest1.Add(currentPoly2.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }
                                                    prtest1.Add(currentPoly2.GetPoint3dAt(i).X.ToString("0.000"));
                                                    prtest1.Add(currentPoly2.GetPoint3dAt(i).Y.ToString("0.000"));
                                                    prtest1.Add("9999.999");
                                                    prtest1.Add("9999.999");
                                                    if (i == (currentPoly2.NumberOfVertices - 1))
                                                    {
                                                        prtest1.Add("0.001");
                                                        prtest1.Add("0.001");
                                                        prtest1.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        prtest1.Add("0.000");
                                                        prtest1.Add("0.000");
                                                        prtest1.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    if (i == (currentPoly2.NumberOfVertices - 1))
                                                    {
                                                        prtest1.Add(xx2.ToString("0.000"));
                                                        prtest1.Add(yy2.ToString("0.000"));
                                                    }
                                                    else
                                                    {

                                                        prtest1.Add(currentPoly2.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        prtest1.Add(currentPoly2.GetPoint3dAt(i + 1).Y.ToString("0.000"));

                                                    }

                                                    prtest1.Add(currentPoly2.GetPoint3dAt(i).X.ToString("0.000"));
                                                    prtest1.Add(currentPoly2.GetPoint3dAt(i).Y.ToString("0.000"));
                                                    prtest1.Add(arc21.Center.X.ToString("0.000"));
                                                    prtest1.Add(arc21.Center.Y.ToString("0.000"));
                                                    prtest1.Add(ord1.ToString("0.000"));
                                                    prtest1.Add(arc21.Radius.ToString("0.000"));
                                                    prtest1.Add(arc21.EndAngle.ToString("0.000"));
                                                }

                                                // xx2/yy2 take vertex 0 here, so each polyline's
                                                // closing segment ends at its own first vertex.
                                                xx2 = currentPoly2.GetPoint3dAt(i).X;
                                                yy2 = currentPoly2.GetPoint3dAt(i).Y;
                                                xx82 = xx82 + 1;
                                            }

                                            if (i == (currentPoly2.NumberOfVertices - 1))
                                            {
                                                xxf2 = currentPoly2.GetPoint3dAt(i).X;
                                                yyf2 = currentPoly2.GetPoint3dAt(i).Y;
                                            }
                                            else
                                            {
                                                xxf2 = currentPoly2.GetPoint3dAt(i + 1).X;
                                                yyf2 = currentPoly2.GetPoint3dAt(i + 1).Y;
                                            }

                                            // When the scan finishes, xx1/yy1 hold the last
                                            // vertex, which becomes the lead-in start for the next
                                            // picked polyline.
                                            xx1 = currentPoly2.GetPoint3dAt(i).X;
                                            yy1 = currentPoly2.GetPoint3dAt(i).Y;

                                        }
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nポリラインではありません");
                                    }

                                    // For direction 2 the whole string list is reversed: records
                                    // come out last-to-first, and the nine fields of each record
                                    // are in reverse order. The parser reads the reversed field
                                    // order back into the same variables and then swaps start and
                                    // end, so each segment is cut backwards.
                                    if (kka == 2)
                                    {
                                        prtest1.Reverse();
                                    }
                                    prtest.AddRange(prtest1);
                                    prtest1.Clear();

                                    // The next pick decides whether this loop continues;
                                    // cancelling or picking a non-polyline ends selection for this
                                    // outline.
                                    var geten2 = new classGetEnt("\n加工のポリラインを選択:");
                                    per = geten2.GetEnt;


                                }


                                // prtest1 becomes a copy of the full record list, lead-ins
                                // included, which each depth pass replays from its first string.
                                prtest1.Clear();
                                prtest1.AddRange(prtest);

                                passDepth = startHeight;
                                // Header, written once per NC file: % to start, G90 for absolute
                                // mode, and G92 setting the current position to the
                                // coordinate-system offset at rapid height. Then come spindle
                                // speed S with M03, coolant M08, and feed F, both rounded to whole
                                // numbers, and a G00 to that same position. Example: origin
                                // (100,50), coordinate point (90,40) and rapid height 50 give
                                // G92X-10.000Y-10.000Z50.000.
                                if (headerWritten == 0)
                                {
                                    sw.WriteLine("%");
                                    sw.WriteLine("G90");
                                    sw.WriteLine("G92X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                                    (ppr4.Value.X - pts.X), (ppr4.Value.Y - pts.Y), rapidHeight);
                                    sw.WriteLine("S{0:0}", spindleSpeed);
                                    sw.WriteLine("M03");
                                    sw.WriteLine("M08");
                                    sw.WriteLine("F{0:0}", feedRate);

                                    sw.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                                    (ppr4.Value.X - pts.X), (ppr4.Value.Y - pts.Y), rapidHeight);

                                    headerWritten = 1;

                                }



                                // xxf2/yyf2 are seeded with 999 before the passes. ittt records
                                // whether the first feed move of the current pass, the one
                                // carrying G40/G41/G42, has been written. zzz records whether the
                                // pass's positioning and plunge lines have been written.
                                int iii = 1;
                                xxf2 = 999;
                                yyf2 = 999;
                                int ittt = 0;
                                int zzz = 0;
                                passDepth = startHeight;
                                lastPass = 0;
                                // Depth loop: one full replay of the records per depth, going down
                                // from the start height by the negative step. Example: start 0,
                                // end -5, step -2 cuts at 0, -2 and -4, then the clamp adds a
                                // final pass at -5; with step -2.5 the passes are 0, -2.5 and -5,
                                // and no clamp is needed. If the start height is already below the
                                // end height, no pass is written.
                                while (passDepth >= endHeight)
                                {

                                    ittt = 0;
                                    zzz = 0;

                                    // Each string is one field. lld walks from 0 to 8, and the
                                    // segment is written when its ninth field has been read. For
                                    // kka 1 the fields map in order to end X/Y, start X/Y, centre
                                    // X/Y, start angle, radius and end angle; for kka 2 the same
                                    // variables are filled from the reversed order.
                                    foreach (string ss1 in prtest1)
                                    {


                                        // double.Parse reads back strings this method wrote with
                                        // three decimals. Any string that does not parse in the
                                        // current culture throws and ends the command with the NC
                                        // file incomplete.
                                        if (lld == 0)
                                        {
                                            if (kka == 1)
                                            {
                                                LXx1 = double.Parse(ss1);
                                            }
                                            else
                                            {
                                                lr = double.Parse(ss1);
                                            }

                                            lld = 1;

                                        }
                                        else if (lld == 1)
                                        {

                                            if (kka == 1)
                                            {
                                                LYy1 = double.Parse(ss1);
                                            }
                                            else
                                            {
                                                LYy3 = double.Parse(ss1);
                                            }
                                            lld = 2;

                                        }
                                        else if (lld == 2)
                                        {
                                            if (kka == 1)
                                            {
                                                xxs = double.Parse(ss1);
                                            }
                                            else
                                            {
                                                LXx3 = double.Parse(ss1);
                                            }

                                            lld = 3;
                                        }
                                        else if (lld == 3)
                                        {
                                            if (kka == 1)
                                            {
                                                yys = double.Parse(ss1);
                                            }
                                            else
                                            {
                                                lly = double.Parse(ss1);
                                            }
                                            lld = 4;
                                        }

                                        else if (lld == 4)
                                        {
                                            if (kka == 1)
                                            {
                                                llx = double.Parse(ss1);
                                            }
                                            else
                                            {
                                                llx = double.Parse(ss1);
                                            }

                                            lld = 5;
                                        }
                                        else if (lld == 5)
                                        {
                                            if (kka == 1)
                                            {
                                                lly = double.Parse(ss1);
                                            }
                                            else
                                            {
                                                yys = double.Parse(ss1);
                                            }

                                            lld = 6;
                                        }
                                        else if (lld == 6)
                                        {
                                            if (kka == 1)
                                            {
                                                LXx3 = double.Parse(ss1);
                                            }
                                            else
                                            {
                                                xxs = double.Parse(ss1);
                                            }

                                            lld = 7;
                                        }
                                        else if (lld == 7)
                                        {
                                            if (kka == 1)
                                            {
                                                LYy3 = double.Parse(ss1);
                                            }
                                            else
                                            {
                                                LYy1 = double.Parse(ss1);
                                            }

                                            lld = 8;
                                        }
                                        else if (lld == 8)
                                        {
                                            if (kka == 1)
                                            {
                                                lr = double.Parse(ss1);
                                            }
                                            else
                                            {
                                                LXx1 = double.Parse(ss1);
                                            }

                                            // The ninth field has been read. lld wraps to 0 for
                                            // the next record, and the complete segment is handled
                                            // below.
                                            lld = 0;
                                            // First record of each pass: positioning and plunge.
                                            // The first record of every pass is the lead-in of the
                                            // first cutting polyline, so the tool is placed at the
                                            // lead-in start. Before the direction-2 swap,
                                            // LXx1/LYy1 hold that start for kka 2, just as xxs/yys
                                            // do for kka 1.
                                            if (zzz == 0)
                                            {
                                                ed.WriteMessage("\nNCデータ作成中です。お待ちください。");



                                                // Direction 1 moves to the start, then to
                                                // startHeight + 5 as clearance (the same Z for all
                                                // three compensation modes), then feeds to the pass
                                                // depth. Example: start (110,60), origin (100,50),
                                                // start height 0 give X10.000Y10.000, Z5.000 and
                                                // G01Z0.000.
                                                if (kka == 1)
                                                {
                                                    sw.WriteLine("X{0:0.000}Y{1:0.000}", (xxs - pts.X), (yys - pts.Y));

                                                    if (ssss10 == 0)
                                                    {
                                                        sw.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                    }
                                                    if (ssss10 == 1)
                                                    {
                                                        sw.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                    }
                                                    if (ssss10 == 2)
                                                    {
                                                        sw.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                    }

                                                    sw.WriteLine("G01Z{0:0.000}", (passDepth));

                                                }
                                                else
                                                {
                                                    // Direction 2 chooses its positioning lines by
                                                    // record type. A straight record without the
                                                    // last-vertex mark, such as the lead-in, writes X/Y,
                                                    // the clearance Z and the G01 plunge to the pass
                                                    // depth.
                                                    if ((llx == 9999.999 && lly == 9999.999))
                                                    {
                                                        if ((LXx3 == 0.001 && LYy3 == 0.001 && lr == 0.001))
                                                        {
                                                            if (kka == 1)
                                                            {
                                                                sw.WriteLine("X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            sw.WriteLine("X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                        }

                                                        if (ssss10 == 0)
                                                        {
                                                            sw.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                        }
                                                        if (ssss10 == 1)
                                                        {
                                                            sw.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                        }
                                                        if (ssss10 == 2)
                                                        {
                                                            sw.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                        }

                                                        if ((LXx3 == 0.001 && LYy3 == 0.001 && lr == 0.001))
                                                        {
                                                            if (kka == 1)
                                                            {
                                                                sw.WriteLine("G01Z{0:0.000}", (passDepth));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            sw.WriteLine("G01Z{0:0.000}", (passDepth));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if ((LXx3 == 0.001 && LYy3 == 0.001 && lr == 0.001))
                                                        {
                                                            sw.WriteLine("X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                        }
                                                        else
                                                        {
                                                            sw.WriteLine("X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            sw.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                        }

                                                        sw.WriteLine("G01Z{0:0.000}", (passDepth));
                                                    }
                                                }
                                            }
                                            // Set after the first record so that the remaining
                                            // records of this pass write only moves.
                                            zzz = 1;


                                            // For direction 2, start and end are exchanged here,
                                            // with xxf2/yyf2 as the temporary, so the move below
                                            // runs from the recorded end to the recorded start.
                                            // For direction 1, xxf2/yyf2 just keep the target.
                                            if (kka == 2)
                                            {
                                                xxf2 = xxs;
                                                yyf2 = yys;

                                                xxs = LXx1;
                                                yys = LYy1;

                                                LXx1 = xxf2;
                                                LYy1 = yyf2;

                                            }
                                            else
                                            {
                                                xxf2 = LXx1;
                                                yyf2 = LYy1;
                                            }


                                            // Straight record: a G01 to the end point, relative to
                                            // the origin. The first G01 of a pass carries the
                                            // compensation word (G40, or G41/G42 with D1); ittt
                                            // then switches every later move of that pass to plain
                                            // G01.
                                            if ((llx == 9999.999 && lly == 9999.999))
                                            {
                                                // Records with the last-vertex mark (0.001 in the
                                                // last three fields): for direction 1 the move is
                                                // written unless the end point is exactly (0,0). For
                                                // direction 2, an end point of exactly (0,0) gets a
                                                // G01 Z to the pass depth after the move; otherwise
                                                // the move alone is written.
                                                if ((LXx3 == 0.001 && LYy3 == 0.001 && lr == 0.001))
                                                {
                                                    if (kka == 1)
                                                    {
                                                        if ((LXx1 != 0 || LYy1 != 0) && iii == 1)
                                                        {

                                                            if (ittt == 1)
                                                            {
                                                                sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }
                                                            else
                                                            {

                                                                if (ssss10 == 0)
                                                                {
                                                                    sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                                }
                                                                if (ssss10 == 1)
                                                                {
                                                                    sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                                }
                                                                if (ssss10 == 2)
                                                                {
                                                                    sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                                }
                                                                ittt = 1;

                                                            }
                                                        }
                                                    }
                                                    else if (LXx1 == 0 && LYy1 == 0)
                                                    {
                                                        if (ittt == 1)
                                                        {
                                                            sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                        }
                                                        else
                                                        {

                                                            if (ssss10 == 0)
                                                            {
                                                                sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }
                                                            if (ssss10 == 1)
                                                            {
                                                                sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }
                                                            if (ssss10 == 2)
                                                            {
                                                                sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }


                                                            ittt = 1;
                                                        }

                                                        sw.WriteLine("G01Z{0:0.000}", (passDepth));

                                                    }
                                                    else if (iii == 2)
                                                    {
                                                        if (ittt == 1)
                                                        {
                                                            sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                        }
                                                        else
                                                        {

                                                            if (ssss10 == 0)
                                                            {
                                                                sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }
                                                            if (ssss10 == 1)
                                                            {
                                                                sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }
                                                            if (ssss10 == 2)
                                                            {
                                                                sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }

                                                            ittt = 1;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (ittt == 1)
                                                        {
                                                            sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                        }
                                                        else
                                                        {

                                                            if (ssss10 == 0)
                                                            {
                                                                sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }
                                                            if (ssss10 == 1)
                                                            {
                                                                sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }
                                                            if (ssss10 == 2)
                                                            {
                                                                sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                            }
                                                            ittt = 1;
                                                        }
                                                    }
                                                }
                                                else
                                                {

                                                    // A straight record without the last-vertex mark,
                                                    // which includes every lead-in, is written the same
                                                    // way for both directions.
                                                    if (ittt == 1)
                                                    {
                                                        sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                    }
                                                    else
                                                    {

                                                        if (ssss10 == 0)
                                                        {
                                                            sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                        }
                                                        if (ssss10 == 1)
                                                        {
                                                            sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                        }
                                                        if (ssss10 == 2)
                                                        {
                                                            sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (LXx1 - pts.X), (LYy1 - pts.Y));
                                                        }
                                                        ittt = 1;
                                                    }
                                                }

                                                // The written end point becomes the position carried
                                                // on to the next record.
                                                xxf2 = LXx1;
                                                yyf2 = LYy1;
                                            }
                                            else
                                            {
                                                //カット方向 arc zenhoudokei

                                                Point2d ptCcw = Polar2Points(new Point2d(llx, lly), (LXx3 + lr), LYy3);
                                                // Arc record: ptCcw and ptCw are the points
                                                // Polar2Points gives on the arc's circle at the
                                                // start angle plus and minus the stored end angle.
                                                // These are the candidate arc ends used to choose
                                                // the arc command below.
                                                Point2d ptCw = Polar2Points(new Point2d(llx, lly), (LXx3 - lr), LYy3);


                                                // For direction 1, a target within 0.1 of ptCcw in
                                                // both X and Y is written as G03 and any other
                                                // target as G02. For direction 2, the new start is
                                                // tested against ptCw instead.
                                                if (kka == 1)
                                                {

                                                    if ((LXx1 > ptCcw.X - 0.1 && LXx1 < ptCcw.X + 0.1 && LYy1 > ptCcw.Y - 0.1 && LYy1 < ptCcw.Y + 0.1))
                                                    {
                                                        sw.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y), (llx - xxs), (lly - yys));
                                                        xxf2 = LXx1;
                                                        yyf2 = LYy1;
                                                    }
                                                    else
                                                    {
                                                        sw.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y), (llx - xxs), (lly - yys));
                                                        xxf2 = LXx1;
                                                        yyf2 = LYy1;
                                                    }


                                                }
                                                else
                                                {
                                                    // After the direction-2 swap, xxs/yys hold the
                                                    // recorded end of the segment, which is now the
                                                    // start of the reversed move.
                                                    if ((xxs > ptCw.X - 0.1 && xxs < ptCw.X + 0.1 && yys > ptCw.Y - 0.1 && yys < ptCw.Y + 0.1))
                                                    {
                                                        sw.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y), (llx - xxs), (lly - yys));
                                                        xxf2 = LXx1;
                                                        yyf2 = LYy1;
                                                    }
                                                    else
                                                    {
                                                        sw.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (LXx1 - pts.X), (LYy1 - pts.Y), (llx - xxs), (lly - yys));
                                                        xxf2 = LXx1;
                                                        yyf2 = LYy1;
                                                    }
                                                }
                                            }


                                        }

                                    }


                                    // depthStep is negative, so this lowers the cut; for example 0
                                    // + (-2) = -2.
                                    passDepth = passDepth + depthStep;
                                    // If a step overshoots the final depth, the depth is clamped
                                    // to the final depth once, so the last pass lands exactly on
                                    // it, unless the last pass was already there. lastPass stops the
                                    // clamp from repeating forever.
                                    if ((endHeight > passDepth) && (lastPass == 0) && (passDepth - depthStep > endHeight))
                                    {
                                        passDepth = endHeight;
                                        lastPass = 1;
                                    }


                                    // Every pass ends by cancelling compensation and retracting at
                                    // rapid to the safe height, so the next pass's positioning
                                    // starts clear of the work.
                                    sw.WriteLine("G40");
                                    sw.WriteLine("G00Z{0, 0:F3}", (rapidHeight));

                                }

                                // The next approach outline is picked here. If the pick is not a
                                // lightweight polyline, or is ended by Enter/Esc, the outer loop
                                // ends.
                                peo2 = new PromptEntityOptions("\nポリラインを選択:");
                                per2 = ed.GetEntity(peo2);
                                // prtest1 is emptied so the next outline's scratch list starts
                                // empty; prtest is cleared when the next cutting selection begins.
                                prtest1.Clear();
                                t_5.Commit();

                            }

                        }

                        // Trailer after the last outline: spindle stop M05, coolant off M09,
                        // program end M30 and the closing %.
                        sw.WriteLine("M05");
                        sw.WriteLine("M09");
                        sw.WriteLine("M30");
                        sw.WriteLine("%");
                        sw.Close();
                    }

                    // Sends one more U (undo) step through acedCmd after the NC file has been
                    // closed.
                    using (ResultBuffer rb = new ResultBuffer())
                    {
                        rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                        acedCmd(rb.ResbufObject);
                    }
                }
            }

            // These closing messages run on every path that reaches the end of the method,
            // including when the file prompt or Form5 was not confirmed. Early returns skip them.
            ed.WriteMessage("\n\u3000");
            ed.WriteMessage("\n\u3000");
            ed.WriteMessage("\nNC-POK2");
            ed.WriteMessage("\n終了します");
        }
    }

}
