/*
 * Runs the NC-POK command, which turns outlines drawn as lightweight polylines into a pocketing NC
 * program plus a plain-text parameter summary. After the date check it collects an origin, an
 * output file and the cutting parameters through editor prompts and the Form5 dialog. It then
 * loops over picked polylines: for each one it gets an approach point, a cutting direction and a
 * start point, and creates concentric rings by running OFFSET toward the start point. Each ring's
 * segments are flattened into nine-string records in cc2/cc3, and those records are replayed at
 * each depth from start height down to end height as G00/G01/G02/G03 blocks. All state lives in
 * method locals shared across the stages, and the order of prompts and commands matters because
 * later stages read values that earlier ones set. The NC header is written once per file, before
 * the first outline, and the trailer once, after the last.
 */
using System;
using System.Collections.Generic;
using Itjp.Ijcad;
using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.EditorInput;
using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.Geometry;
using System.IO;

namespace selrenex
{
    public partial class NcCommands : Form1
    {
        /// <summary>
        /// Command entry for NC-POK. Control runs straight down: date gate, origin pick, erasing
        /// POINT entities, file choice, parameter prompts, parameter dialog, summary file, then the
        /// outline loop that builds offset rings and writes moves. A cancelled prompt or an
        /// out-of-range reply returns at once. A return after the NC writer has opened closes the
        /// file through its using block without the M05/M09/M30 trailer lines.
        /// </summary>
        [CommandMethod("NC-POK")]
        public void GenerateLoopPocket()
        {
            // Carries every prompted value as text in testData1 to testData10. After the user
            // confirms the dialog, the values shown in it are parsed back, so any edits made there
            // are what reach the summary file and the NC program.
            Form5 form555 = new Form5();
            // Shown only when the chosen NC file name already exists. It receives the path in
            // testData111, and a Cancel result ends the command before any parameter is asked.
            Form6 overwriteDialog = new Form6();

            // Path of the parameter summary, formed by appending .txt to the NC file name.
            // Choosing prog.nc, for example, writes prog.nc.txt next to it.
            string summaryPath;

            // x1/y1 is the target point and x2/y2 the start point of the record being replayed.
            // Both are in drawing coordinates, and the origin is subtracted from them only at the
            // moment a block is written.
            double x1 = 0.0, y1 = 0.0;
            double x2 = 0.0, y2 = 0.0;
            // Of these two, only dy is read. Its sign decides whether a measured arc angle is
            // mirrored into the lower half of the circle.
            double dx, dy;
            // During replay, cx, cy, cr, sa and ea receive the last five fields of a record:
            // centre X and Y, the measured start angle, the radius and the arc end angle. x0/y0
            // hold vertex 0 of the polyline being scanned, which serves as the end point of its
            // last segment.
            double cx = 0.0, cy = 0.0, cr = 0.0, sa = 0.0, ea = 0.0, x0 = 0.0, y0 = 0.0;

            // While scanning a ring, x4/y4 carry the end of the previous segment into the next
            // iteration. They are also used as swap space during replay and are set to 999 before
            // replay starts.
            double x4 = 0.0, y4 = 0.0;
            // Segment start used for the angle measurement. It is vertex i for the first scanned
            // segment and otherwise the previous segment end held in x4/y4.
            double x21, y21;

            int i = 0;
            // ss stays 0 until the first segment of a scan has stored x0/y0. It is reset before
            // each ring, so each ring records its own vertex 0.
            int ss = 0;
            // Switches to 1 after the program header is written. A second or later outline in the
            // same file therefore starts directly with its approach move.
            int headerWritten = 0;
            // Indexes the nine fields of a record during replay. It cycles 0 to 8 and returns to 0
            // after the ninth string, so a list whose length is a multiple of nine leaves it at 0
            // for the next pass and the next outline.
            int n = 0;
            int y = 0;
            // 1 means cutting A to B and 2 means B to A, as entered at the direction prompt. It
            // selects the field mapping during replay and whether ring records are reversed.
            int direction = 0;

            // These first hold the A label position, then the start point, then the last vertex of
            // the most recent ring. That last point is where the link move into the next ring
            // begins.
            double X_Before = 0.0, Y_Before = 0.0;
            // X_Pline/Y_Pline hold vertex 1 of the picked polyline, where the B label is drawn.
            // Z_Pline is vertex 0's Z, used as the height of the A, B and S texts.
            double X_Pline = 0.0, Y_Pline = 0.0;
            double Z_Pline = 0.0;

            // The distance passed to OFFSET for the current ring. It starts just inside the
            // start-point distance and shrinks by offsetSpacing toward zero.
            double dk;//オフセット間隔
            // Z of the current depth pass. It starts at startHeight and moves by depthStep, which
            // must be negative.
            double z88 = 0.0;

            // Becomes 1 once a linear move in the current depth pass has carried the G40/G41/G42
            // code; later linear moves in that pass are written without it. It is cleared at the
            // first record of each pass.
            int mage = 0;
            // Marks that the A/B label positions have been taken from the first vertex pair of the
            // picked polyline.
            int mage2 = 0;
            // Lets the depth be clamped to endHeight once per outline.
            int endDepthClamped = 0;
            // Allows one extra OFFSET at 0.0001 after dk first drops below zero. It is reset after
            // the offset loop, so the next outline gets its own extra ring.
            int mu = 0;

            Point2d ep, ap;
            Polyline temp;
            // dd5 ends as the smallest plan distance from the start point to the POINT markers
            // that MEASURE places along the outline, and this sets the outermost offset distance.
            // dd4 is the distance under test.
            double dd4 = 0.0,
      dd5 = 0.0,
      ang1 = 0.0,
      ang3 = 0.0;
            int s11 = 0;
            int s1111 = 0;
            // Collects the records of all rings of one outline, nine strings per segment, in ring
            // order.
            List<string> cc2 = new List<string>(); //工程間記憶用
            // Working list for one ring's records. After the offset loop it becomes the copy of
            // cc2 that replay reads.
            List<string> cc3 = new List<string>();

            // The origin picked first. Every X/Y coordinate written to the NC file, including the
            // G92 and first G00, is relative to it.
            Point3d acPtOne;
            // The start point. OFFSET receives it as the side point, so the rings are generated on
            // its side of the outline.
            Point3d acPtStart;

            // Get the current database and start a transaction
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            // Refers to the same Database object as acCurDb; the offset loop opens its
            // transactions through it.
            Database acCurDb2 = acDoc.Database;
            Editor ed = acDoc.Editor;

            PromptEntityResult per;
            PromptEntityResult res;
            PromptSelectionResult res2;

            // The command runs only when the current year and month match one of the two
            // hard-coded pairs. Otherwise the else branch shows a message box and nothing else
            // happens.
            DateTime dt = DateTime.Now;
            int _year = dt.Year;
            int _month = dt.Month;

            int HyoBKK = 0;

            if (_year == 2025 && _month == 1 && HyoBKK == 0)
            {
                HyoBKK = 1;
            }
            if (_year == 2025 && _month == 2 && HyoBKK == 0)
            {
                HyoBKK = 1;
            }

            if (HyoBKK == 1)
            {
                // Wraps the origin prompt and the O marker. A cancelled prompt returns from inside
                // it, so the transaction is disposed without Commit.
                using (Transaction acTran = acDoc.TransactionManager.StartTransaction())
                {
                    ed.WriteMessage("\nループ形状の自動堀込加工プログラム");

                    PromptPointOptions ppo = new PromptPointOptions("\n原点ポイント: ");
                    PromptPointResult ppr = ed.GetPoint(ppo);

                    //ポイントを指定した処理
                    //PromptStatus.OK以外のときは中断する。
                    if (ppr.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                            ppr.Value.X, ppr.Value.Y, ppr.Value.Z);
                        // The tokens set the running object snap to none and then draw the text O
                        // at the origin with height 5 and rotation 0. They are all passed to
                        // acedCmd in one call.
                        using (ResultBuffer acRbToBlock = new ResultBuffer())
                        {
                            acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "osnap"));
                            acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "none"));
                            acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "text"));
                            acRbToBlock.Add(
                              new TypedValue((int)LispDataType.Point2d, new Point2d(ppr.Value.X, ppr.Value.Y)
                                )
                            );
                            acRbToBlock.Add(new TypedValue((int)LispDataType.Double, 5));
                            acRbToBlock.Add(new TypedValue((int)LispDataType.Double, 0));
                            acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "O"));
                            acedCmd(acRbToBlock.ResbufObject);
                        }
                        // Set before the transaction commits. Later prompts use it as the
                        // rubber-band base, and output uses it as the origin subtracted from
                        // drawing coordinates.
                        acPtOne = ppr.Value;
                    }
                    else
                    {
                        ed.WriteMessage(
                            "\nステータス {0}", ppr.Status
                        );
                        return;
                    }
                    acTran.Commit();

                }

                // point型で全部選択
                TypedValue[] tv = new TypedValue[1] {
          new TypedValue((int)DxfCode.Start, "POINT")
          };
                // The POINT entities that SelectAll returns are erased before work starts. This
                // matters because the start-point search later takes every POINT it finds as a
                // MEASURE marker on the outline.
                SelectionFilter sf = new SelectionFilter(tv);
                PromptSelectionResult res2s = ed.SelectAll(sf);

                if (res2s.Status == PromptStatus.OK)
                {
                    // The ids are copied into a collection first. Each one is then opened for
                    // write and erased, and the single Commit makes the erasures take effect.
                    ObjectIdCollection acObjIdColl = new ObjectIdCollection(res2s.Value.GetObjectIds());

                    using (Transaction tr = acDoc.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId acObjId in acObjIdColl)
                        {
                            using (Entity acEnt = tr.GetObject(acObjId, OpenMode.ForWrite) as Entity)
                            {
                                //ストレッチポイントを取得する
                                //ポイント座標を取得できる。
                                Point3dCollection point3s = new Point3dCollection();
                                acEnt.GetStretchPoints(point3s);

                                //オブジェクトを削除します。
                                DBObject obj = tr.GetObject(acObjId, OpenMode.ForWrite);
                                obj.Erase();

                            }// 点ごと囲み終わり
                        }// 全体捜し終わり
                        tr.Commit();
                    } // 点の削除終わり
                } // 点見つかった終了

                PromptSelectionResult per2 = ed.SelectImplied();

                // The dialog only yields a name. The same string is used as the NC path and, with
                // .txt appended, as the summary path.
                PromptFileNameResult pr8 = ed.GetFileNameForOpen("NCデータ作成ファイルを記入");
                ed.WriteMessage("\nﾌｧｲﾙ名： {0}", pr8.StringResult);
                overwriteDialog.testData111 = pr8.StringResult;

                // An existing file name opens the overwrite dialog, and Cancel there ends the
                // command. Any other result continues, and the StreamWriter later replaces the
                // file's content.
                if (System.IO.File.Exists(pr8.StringResult))
                {
                    if (Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                        return;
                    }
                }

                // A status other than OK skips all remaining work and falls through to the closing
                // messages.
                if (pr8.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", pr8.StringResult);
                    summaryPath = pr8.StringResult + ".txt";

                    // Feed rate and spindle speed are read as integers but stored with three
                    // decimals, so 800 becomes 800.000 in the dialog.
                    PromptIntegerOptions pio01 = new PromptIntegerOptions("\n工具送り速度は:");
                    PromptIntegerResult ress01 = ed.GetInteger(pio01);

                    if (ress01.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", ress01.Value);
                        form555.testData1 = ress01.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", ress01.Status);
                        return;
                    }


                    PromptIntegerOptions pio02 = new PromptIntegerOptions("\n工具回転数は:");
                    PromptIntegerResult ress02 = ed.GetInteger(pio02);

                    if (ress02.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", ress02.Value);
                        form555.testData2 = ress02.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", ress02.Status);
                        return;
                    }


                    // Rapid height is the Z used by the G92 and G00 header lines and by the
                    // retract after each depth pass.
                    PromptDoubleOptions pdo01 = new PromptDoubleOptions("\n早送り高さは:");
                    PromptDoubleResult res01 = ed.GetDouble(pdo01);

                    if (res01.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", res01.Value);
                        form555.testData3 = res01.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", res01.Status);
                        return;
                    }


                    // Start height is the depth of the first pass. The approach Z written before
                    // each plunge is this value plus 5.
                    PromptDoubleOptions pdo02 = new PromptDoubleOptions("\n加工開始高さは:");
                    PromptDoubleResult res02 = ed.GetDouble(pdo02);

                    if (res02.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", res02.Value);
                        form555.testData4 = res02.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", res02.Status);
                        return;
                    }


                    // End height is the lowest depth reached; the last pass is clamped to it.
                    PromptDoubleOptions pdo03 = new PromptDoubleOptions("\n加工終了高さは:");
                    PromptDoubleResult res03 = ed.GetDouble(pdo03);

                    if (res03.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", res03.Value);
                        form555.testData5 = res03.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", res03.Status);
                        return;
                    }


                    // The step is accepted here with any sign. The check that it is negative runs
                    // after the dialog.
                    PromptDoubleOptions pdo04 = new PromptDoubleOptions("\n加工ｽﾃｯﾌﾟは:");
                    PromptDoubleResult res04 = ed.GetDouble(pdo04);

                    if (res04.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", res04.Value);
                        form555.testData6 = res04.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", res04.Status);
                        return;
                    }



                    // The rubber band is drawn from the origin. The picked point is kept as an
                    // offset from the origin and becomes the X/Y of the G92 and first G00 lines.
                    PromptPointOptions PointX4 = new PromptPointOptions("\n座標系設定ポイント: ");
                    PointX4.BasePoint = acPtOne;
                    PointX4.UseBasePoint = true;
                    PointX4.UseDashedLine = true;
                    PromptPointResult PointX42 = ed.GetPoint(PointX4);

                    if (PointX42.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                            PointX42.Value.X, PointX42.Value.Y, res01.Value);
                        // For example, origin (100, 50) and setting point (120, 40) give testData7
                        // = 20.000 and testData8 = -10.000.
                        form555.testData7 = (PointX42.Value.X - acPtOne.X).ToString("0.000");
                        form555.testData8 = (PointX42.Value.Y - acPtOne.Y).ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", PointX42.Status);
                        return;
                    }


                    // Spacing between neighbouring rings. The check that it is positive runs after
                    // the dialog.
                    PromptDoubleOptions PromptDoubleOptions43 = new PromptDoubleOptions("\nｵﾌｾｯﾄ間隔は:");
                    PromptDoubleResult PromptDoubleResult44 = ed.GetDouble(PromptDoubleOptions43);

                    if (PromptDoubleResult44.Status == PromptStatus.OK)
                    {
                        form555.testData9 = PromptDoubleResult44.Value.ToString("0.000");
                        ed.WriteMessage("\n結果は {0} です", PromptDoubleResult44.Value);
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", PromptDoubleResult44.Status);
                        return;
                    }

                    // The reply is read as a double but parsed later with int.Parse from its
                    // ToString text. A reply other than 0, 1 or 2 ends the command below.
                    PromptDoubleOptions PromptDoubleOptions45 = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                    PromptDoubleResult PromptDoubleResult46 = ed.GetDouble(PromptDoubleOptions45);

                    if (PromptDoubleResult46.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n工具径補正は{0}",
                            PromptDoubleResult46.Value);
                        // ToString of a whole double prints no decimals, so a reply of 1 is stored
                        // as 1, which int.Parse later accepts.
                        form555.testData10 = PromptDoubleResult46.Value.ToString();
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", PromptDoubleResult46.Status);
                        return;
                    }
                    // This range check uses the value as prompted, before any edit made in the
                    // dialog.
                    if (PromptDoubleResult46.Value != 0 && PromptDoubleResult46.Value != 1 && PromptDoubleResult46.Value != 2)
                    {
                        ed.WriteMessage("\n入力値が範囲外です、中断します");
                        return;
                    }



                    // Only an OK result from the dialog leads to output. Any other result skips to
                    // the closing messages and writes no files.
                    if (Application.ShowModalDialog(form555) == System.Windows.Forms.DialogResult.OK)
                    {
                        //工具送り速度
                        double feedRate = double.Parse(form555.testData1);

                        //工具回転数
                        double spindleSpeed = double.Parse(form555.testData2);

                        //早送り高さ
                        double rapidHeight = double.Parse(form555.testData3);

                        //加工開始高さ
                        double startHeight = double.Parse(form555.testData4);

                        //加工終了高さ
                        double endHeight = double.Parse(form555.testData5);

                        //加工ｽﾃｯﾌﾟ
                        double depthStep = double.Parse(form555.testData6);
                        // A step of zero or more is refused. The depth loop moves z88 by adding
                        // depthStep and stops only once z88 falls below endHeight, so a
                        // non-negative step would not end it.
                        if (depthStep >= 0)
                        {
                            ed.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します");
                            return;
                        }

                        //ｵﾌｾｯﾄ間隔
                        double offsetSpacing = double.Parse(form555.testData9);
                        // A spacing of zero or less is refused, because the offset loop subtracts
                        // offsetSpacing from dk and stops only once dk falls below zero.
                        if (offsetSpacing <= 0)
                        {
                            ed.WriteMessage("\nｵﾌｾｯﾄ間隔はプラスの値を入力してください、中断します");
                            return;
                        }
                        //座標系設定
                        double settingX = double.Parse(form555.testData7);
                        double settingY = double.Parse(form555.testData8);
                        //早送り高さ
                        double rapidHeightCopy = double.Parse(form555.testData3);

                        // The compensation choice, 0, 1 or 2. It selects G40, G41 or G42 on the
                        // first linear move of each depth pass.
                        int qz88 = int.Parse(form555.testData10);

                        // The summary file is created or replaced before any polyline is picked,
                        // so it stays on disk even if the outline stage is cancelled later.
                        StreamWriter sw11 = new StreamWriter(summaryPath);

                        sw11.WriteLine("NCﾃﾞｰﾀ名=" + pr8.StringResult);
                        sw11.WriteLine("");

                        // Parameters appear as parsed, with default double formatting. Only the
                        // coordinate offsets and the spacing use three decimals.
                        sw11.WriteLine("工具送り速度=" + feedRate.ToString());
                        sw11.WriteLine("工具回転数=" + spindleSpeed.ToString());
                        sw11.WriteLine("早送り高さ=" + rapidHeight.ToString());
                        sw11.WriteLine("加工開始高さ=" + startHeight.ToString());
                        sw11.WriteLine("加工終了高さ=" + endHeight.ToString());
                        sw11.WriteLine("加工ｽﾃｯﾌﾟ=" + depthStep.ToString());
                        sw11.WriteLine("");

                        // These two lines use the picked points directly rather than the dialog
                        // values in testData7/8.
                        sw11.WriteLine("座標系設定 X=" + (PointX42.Value.X - acPtOne.X).ToString("0.000"));
                        sw11.WriteLine("座標系設定 Y=" + (PointX42.Value.Y - acPtOne.Y).ToString("0.000"));
                        sw11.WriteLine("ｵﾌｾｯﾄ間隔=" + offsetSpacing.ToString("0.000"));
                        sw11.WriteLine("");
                        // A line is written only for 0, 1 or 2; any other value writes nothing
                        // here.
                        if (qz88 == 0)
                        {
                            sw11.WriteLine("工具径補正\u3000G40");
                        }
                        if (qz88 == 1)
                        {
                            sw11.WriteLine("工具径補正\u3000G41");
                        }
                        if (qz88 == 2)
                        {
                            sw11.WriteLine("工具径補正\u3000G42");
                        }
                        sw11.WriteLine("");
                        sw11.Close();

                        // The first pick must be a lightweight polyline, with DXF name LWPOLYLINE.
                        // Later picks are made at the end of the outline loop with the same
                        // options.
                        PromptEntityOptions peo = new PromptEntityOptions("\nポリラインを選択:");
                        per = ed.GetEntity(peo);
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

                        // A single NC stream collects every outline picked in the loop below. The
                        // header is written once, guarded by headerWritten, and the M05/M09/M30 trailer is
                        // written once after the loop ends.
                        using (StreamWriter swsa = new StreamWriter(pr8.StringResult))
                        {
                            // The loop repeats for each further polyline the user picks. Picking
                            // something that is not an LWPOLYLINE, or ending the pick, ends it and
                            // writes the trailer.
                            while (per.Status == PromptStatus.OK && per.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                            {
                                PromptPointResult approachPointResult;

                                // Covers the approach point, the trim tokens, reading the picked
                                // polyline's vertices and placing the A/B labels.
                                using (Transaction Trans2 = acCurDb.TransactionManager.StartTransaction())
                                {
                                    approachPointResult = ed.GetPoint("\nアプローチポイントは：");

                                    // A cancelled approach prompt returns from inside the NC
                                    // writer's using block, so the file is closed without its
                                    // trailer.
                                    if (approachPointResult.Status != PromptStatus.OK)
                                        return;

                                    // The tokens set a top view and draw a circle of radius 0.04
                                    // at the approach point, then zoom to it. They run TRIM with
                                    // that circle, selected as Last, as the cutting edge and the
                                    // approach point as the pick on the object to trim, and
                                    // finally zoom back to the previous view.
                                    using (ResultBuffer acRbToBlock = new ResultBuffer())
                                    {
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "_view"));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "_top"));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "circle"));
                                        acRbToBlock.Add(
                                          new TypedValue((int)LispDataType.Point3d, new Point3d(approachPointResult.Value.X, approachPointResult.Value.Y, approachPointResult.Value.Z)
                                            )
                                          );
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Double, 0.04));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "zoom"));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "O"));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "L"));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, ""));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "trim"));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "L"));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, ""));
                                        acRbToBlock.Add(
                                          new TypedValue((int)LispDataType.Point3d, new Point3d(approachPointResult.Value.X, approachPointResult.Value.Y, approachPointResult.Value.Z)
                                            )
                                          );
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, ""));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "zoom"));
                                        acRbToBlock.Add(new TypedValue((int)LispDataType.Text, "P"));
                                        acedCmd(acRbToBlock.ResbufObject);
                                    }

                                    // res keeps this outline's pick. MEASURE and OFFSET below both
                                    // act on its ObjectId.
                                    res = per;
                                    // An object that does not open as a Polyline leaves temp null.
                                    // That skips the scan and the labels, and the transaction then
                                    // ends without Commit.
                                    temp = Trans2.GetObject(res.ObjectId, OpenMode.ForRead, false) as Polyline;

                                    mage2 = 0;

                                    if (temp != null)
                                    {
                                        // 頂点を表示
                                        for (i = 0; i <= temp.NumberOfVertices - 1; i++)
                                        {
                                            // Only the first iteration takes the label positions:
                                            // vertex 0 for A and vertex 1 for B, both at vertex
                                            // 0's Z.
                                            if (mage2 == 0)
                                            {
                                                X_Before = temp.GetPoint3dAt(i).X;
                                                Y_Before = temp.GetPoint3dAt(i).Y;
                                                X_Pline = temp.GetPoint3dAt(i + 1).X;
                                                Y_Pline = temp.GetPoint3dAt(i + 1).Y;

                                                Z_Pline = temp.GetPoint3dAt(i).Z;
                                                mage2 = 1;
                                            }

                                            // 線形要素の種類を調べる
                                            SegmentType st = temp.GetSegmentType(i);

                                            // 円弧を取得
                                            CircularArc3d itemArc = temp.GetArcSegmentAt(i);

                                            if (ss != 0)
                                            {
                                                x21 = x4;
                                                y21 = y4;
                                            }
                                            else
                                            {
                                                x21 = temp.GetPoint3dAt(i).X;
                                                y21 = temp.GetPoint3dAt(i).Y;
                                            }

                                            // Polar2Points is given the arc centre, angle 0 and
                                            // length 10. The vector from the centre to the result
                                            // is the reference that ang1 and ang3 are measured
                                            // from.
                                            ap = Polar2Points(new Point2d(itemArc.Center.X, itemArc.Center.Y), 0, 10.0);
                                            Vector2d vec007 = new Point2d(itemArc.Center.X, itemArc.Center.Y).GetVectorTo(ap);

                                            // vec000 points from the centre to the segment start.
                                            // vec002 points to the segment end, which is vertex
                                            // i+1, or the stored vertex 0 for the last vertex.
                                            Vector2d vec000 = new Point2d(itemArc.Center.X, itemArc.Center.Y).GetVectorTo(new Point2d(x21, y21));
                                            Vector2d vec002 = vec000;

                                            if (i == temp.NumberOfVertices - 1)
                                            {
                                                vec002 = new Point2d(itemArc.Center.X, itemArc.Center.Y).GetVectorTo(new Point2d(x0, y0));
                                            }
                                            else
                                            {
                                                vec002 = new Point2d(itemArc.Center.X, itemArc.Center.Y).GetVectorTo(new Point2d(temp.GetPoint3dAt(i + 1).X, temp.GetPoint3dAt(i + 1).Y));
                                            }

                                            // GetAngleTo returns an unsigned angle of at most pi.
                                            // A start point below the centre therefore needs the
                                            // mirror step that follows to get a full-circle angle.
                                            ang1 = vec007.GetAngleTo(vec000);
                                            ang3 = vec007.GetAngleTo(vec002);

                                            dx = x21 - itemArc.Center.X;
                                            dy = y21 - itemArc.Center.Y;

                                            // Example: with the reference along +X, centre (0, 0)
                                            // and start (0, -5), GetAngleTo gives about 1.5708 and
                                            // dy is -5, so ang1 becomes 6.28318 - 1.5708 ≈ 4.7124.
                                            // A start at (0, 5) keeps 1.5708.
                                            if (dy <= 0)
                                            {
                                                ang1 = 6.28318 - ang1;
                                                ang3 = 6.28318 - ang3;
                                            }
                                            if (dy > 0 && ang1 > 3.14159)
                                            {
                                                ang1 = 6.28318 - ang1;
                                                ang3 = 6.28318 - ang3;
                                            }

                                            ap = Polar2Points(new Point2d(itemArc.Center.X, itemArc.Center.Y),
                                                ang1 + itemArc.EndAngle, itemArc.Radius);

                                            // An arc of radius 1 centred exactly on (0, 0) is read
                                            // as meaning a straight segment. Its record then
                                            // stores markers in place of arc geometry.
                                            if (itemArc.Radius == 1.0 && itemArc.Center.X == 0.0 && itemArc.Center.Y == 0.0)
                                            {
                                                // The last vertex's segment ends at the stored
                                                // vertex 0, which closes the loop. Other segments
                                                // end at vertex i+1.
                                                if (i == temp.NumberOfVertices - 1)
                                                {
                                                    cc2.Add(x0.ToString("0.000"));
                                                    cc2.Add(y0.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    cc2.Add(temp.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    cc2.Add(temp.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }
                                                cc2.Add(temp.GetPoint3dAt(i).X.ToString("0.000"));
                                                cc2.Add(temp.GetPoint3dAt(i).Y.ToString("0.000"));


                                                // Record field order is end X, end Y, start X, start
                                                // Y, centre X, centre Y, then three values. A
                                                // straight segment has 9999.999 in both centre
                                                // fields, and its three values are 0.001 for the
                                                // closing segment and 0.000 otherwise; replay uses
                                                // these to tell the two apart.
                                                cc2.Add("9999.999");
                                                cc2.Add("9999.999");
                                                if (i == temp.NumberOfVertices - 1)
                                                {
                                                    cc2.Add("0.001");
                                                    cc2.Add("0.001");
                                                    cc2.Add("0.001");
                                                }
                                                else
                                                {
                                                    cc2.Add("0.000");
                                                    cc2.Add("0.000");
                                                    cc2.Add("0.000");
                                                }

                                            }
                                            else
                                            {
                                                if (i == temp.NumberOfVertices - 1)
                                                {
                                                    cc2.Add(x0.ToString("0.000"));
                                                    cc2.Add(y0.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    cc2.Add(temp.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    cc2.Add(temp.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }
                                                cc2.Add(temp.GetPoint3dAt(i).X.ToString("0.000"));
                                                cc2.Add(temp.GetPoint3dAt(i).Y.ToString("0.000"));

                                                // An arc record ends with centre X, centre Y, the
                                                // measured start angle ang1, the radius and the
                                                // arc's EndAngle, each with three decimals. For
                                                // example, an arc centred at (10, 0) with radius 5
                                                // whose start lies at (15, 0) stores 10.000, 0.000,
                                                // 0.000, 5.000 and its end angle.
                                                cc2.Add(itemArc.Center.X.ToString("0.000"));
                                                cc2.Add(itemArc.Center.Y.ToString("0.000"));
                                                cc2.Add(ang1.ToString("0.000"));
                                                cc2.Add(itemArc.Radius.ToString("0.000"));
                                                cc2.Add(itemArc.EndAngle.ToString("0.000"));
                                            }

                                            // ss is 0 only on the first iteration of a scan, so
                                            // x0/y0 receive vertex 0 before the last segment reads
                                            // them.
                                            if (ss == 0)
                                            {
                                                x0 = temp.GetPoint3dAt(i).X;
                                                y0 = temp.GetPoint3dAt(i).Y;

                                                ss++;
                                            }

                                            // x4/y4 become this segment's end, so the next
                                            // iteration measures its start angle from that point.
                                            // At the last vertex the vertex itself is kept.
                                            if (i == temp.NumberOfVertices - 1)
                                            {
                                                x4 = temp.GetPoint3dAt(i).X;
                                                y4 = temp.GetPoint3dAt(i).Y;
                                            }
                                            else
                                            {
                                                x4 = temp.GetPoint3dAt(i + 1).X;
                                                y4 = temp.GetPoint3dAt(i + 1).Y;
                                            }
                                        }
                                        y = 0;

                                        //工程データの記入
                                        using (ResultBuffer acRbToBlock1 = new ResultBuffer())
                                        {
                                            // The tokens draw the text A at the first vertex and B
                                            // at the second, height 5 and rotation 0, so the user
                                            // can see which way the direction prompt refers to.
                                            acRbToBlock1.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            acRbToBlock1.Add(
                                              new TypedValue((int)LispDataType.Point3d, new Point3d(X_Before, Y_Before, Z_Pline)
                                                )
                                              );
                                            acRbToBlock1.Add(new TypedValue((int)LispDataType.Double, 5));
                                            acRbToBlock1.Add(new TypedValue((int)LispDataType.Double, 0));
                                            acRbToBlock1.Add(new TypedValue((int)LispDataType.Text, "A"));
                                            acRbToBlock1.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            acRbToBlock1.Add(
                                              new TypedValue((int)LispDataType.Point3d, new Point3d(X_Pline, Y_Pline, Z_Pline)
                                                )
                                              );
                                            acRbToBlock1.Add(new TypedValue((int)LispDataType.Double, 5));
                                            acRbToBlock1.Add(new TypedValue((int)LispDataType.Double, 0));
                                            acRbToBlock1.Add(new TypedValue((int)LispDataType.Text, "B"));
                                            acedCmd(acRbToBlock1.ResbufObject);
                                        }

                                        // Reached only when the picked object opened as a
                                        // Polyline.
                                        Trans2.Commit();
                                    }
                                }



                                // Covers the direction prompt, the start point, the MEASURE
                                // markers, the distance search and the removal of the markers.
                                using (Transaction Trans3 = acCurDb.TransactionManager.StartTransaction())
                                {
                                    // The reply is truncated to an int. 1 cuts from A to B. 2
                                    // reverses the segment list. Any other value ends the command.
                                    PromptDoubleOptions PromptDoubleOptions7 = new PromptDoubleOptions("\nアプローチはA点, 加工方向は < (A→B)--1 or (B→A)--2 >:");
                                    PromptDoubleResult PromptDoubleResult8 = ed.GetDouble(PromptDoubleOptions7);

                                    if (PromptDoubleResult8.Status == PromptStatus.OK)
                                    {
                                        direction = (int)PromptDoubleResult8.Value;
                                        ed.WriteMessage("\n加工方向は {0} です", PromptDoubleResult8.Value);

                                        using (ResultBuffer acRbToBlock22 = new ResultBuffer())
                                        {
                                            acRbToBlock22.Add(
                                            new TypedValue((int)LispDataType.Text, "U")
                                            );

                                            acedCmd(acRbToBlock22.ResbufObject);
                                        }
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", PromptDoubleResult8.Status);
                                        return;
                                    }
                                    if (direction != 1 && direction != 2)
                                    {
                                        ed.WriteMessage("\n入力値が範囲外です、中断します");
                                        return;
                                    }


                                    // スタート点の指定と印付ける
                                    PromptPointOptions PointX2 = new PromptPointOptions("\nスタートポイントは: ");

                                    PromptPointResult PointX3 = ed.GetPoint(PointX2);

                                    if (PointX3.Status == PromptStatus.OK)
                                    {
                                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                                            PointX3.Value.X, PointX3.Value.Y, PointX3.Value.Z);

                                        acPtStart = PointX3.Value;
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", PointX3.Status);
                                        return;
                                    }


                                    // The tokens write the text S at the start point at vertex 0's
                                    // height. They then run MEASURE on the picked polyline with a
                                    // segment length of 1, which places POINT entities along it
                                    // one drawing unit apart.
                                    using (ResultBuffer acRbToBlock2 = new ResultBuffer())
                                    {
                                        acRbToBlock2.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        acRbToBlock2.Add(
                                          new TypedValue((int)LispDataType.Point3d, new Point3d(PointX3.Value.X, PointX3.Value.Y, Z_Pline)
                                            )
                                          );
                                        acRbToBlock2.Add(new TypedValue((int)LispDataType.Double, 5));
                                        acRbToBlock2.Add(new TypedValue((int)LispDataType.Double, 0));
                                        acRbToBlock2.Add(new TypedValue((int)LispDataType.Text, "S"));
                                        acRbToBlock2.Add(new TypedValue((int)LispDataType.Text, "_measure"));
                                        acRbToBlock2.Add(
                                         new TypedValue((int)LispDataType.ObjectId, (ObjectId)res.ObjectId)
                                            );

                                        // The markers are one unit apart along the outline. dd5 is
                                        // measured to the nearest marker rather than to the curve
                                        // itself, so it can be somewhat larger than the true
                                        // distance.
                                        acRbToBlock2.Add(new TypedValue((int)LispDataType.Double, 1));


                                        acedCmd(acRbToBlock2.ResbufObject);
                                    }

                                    // Selecting the POINT entities now finds the MEASURE markers,
                                    // because the POINT entities found earlier were erased before
                                    // the file prompt.
                                    tv = new TypedValue[1] {
                  new TypedValue((int)DxfCode.Start, "POINT")
                  };
                                    sf = new SelectionFilter(tv);
                                    res2 = ed.SelectAll(sf);

                                    ss = 0;

                                    if (res2.Status == PromptStatus.OK)
                                    {
                                        ObjectIdCollection acObjIdColl = new ObjectIdCollection(res2.Value.GetObjectIds());
                                        using (Transaction tr = acDoc.TransactionManager.StartTransaction())
                                        {
                                            // dd5 starts at 10000. If no marker lies nearer than
                                            // that, dd5 stays 10000 and the offset loop starts
                                            // from that distance.
                                            dd5 = 10000.0;

                                            foreach (ObjectId acObjId in acObjIdColl)
                                            {
                                                using (Entity acEnt = tr.GetObject(acObjId, OpenMode.ForWrite) as Entity)
                                                {
                                                    //ストレッチポイントを取得する
                                                    //ポイント座標を取得できる。
                                                    Point3dCollection point3s = new Point3dCollection();
                                                    acEnt.GetStretchPoints(point3s);

                                                    foreach (Point3d point3 in point3s)
                                                    {
                                                        // Z is dropped from both points, so only the plan
                                                        // distance counts. The comparison uses <=, so among
                                                        // equal distances the last marker examined is kept.
                                                        dd4 = (new Point3d(PointX3.Value.X, PointX3.Value.Y, 0.0)).DistanceTo(new Point3d(point3.X, point3.Y, 0.0));
                                                        if (dd4 <= dd5)
                                                        {
                                                            dd5 = dd4;
                                                            ep = new Point2d(point3.X, point3.Y);
                                                        }

                                                    }// 点ごと囲み終わり

                                                    //オブジェクトを削除します。
                                                    DBObject obj = tr.GetObject(acObjId, OpenMode.ForWrite);
                                                    obj.Erase();
                                                }
                                            }// 全体捜し終わり
                                        } // 点の削除終わり
                                    } // 点見つかった終了

                                    // This second search erases the POINT entities still in the
                                    // drawing and commits, so none are left for the next outline's
                                    // search.
                                    tv = new TypedValue[1] {
                  new TypedValue((int)DxfCode.Start, "POINT")
                  };
                                    sf = new SelectionFilter(tv);
                                    res2 = ed.SelectAll(sf);

                                    if (res2.Status == PromptStatus.OK)
                                    {
                                        ObjectIdCollection acObjIdColl = new ObjectIdCollection(res2.Value.GetObjectIds());

                                        using (Transaction tr = acDoc.TransactionManager.StartTransaction())
                                        {

                                            foreach (ObjectId acObjId in acObjIdColl)
                                            {
                                                using (Entity acEnt = tr.GetObject(acObjId, OpenMode.ForWrite) as Entity)
                                                {
                                                    //ストレッチポイントを取得する
                                                    //ポイント座標を取得できる。
                                                    Point3dCollection point3s = new Point3dCollection();
                                                    acEnt.GetStretchPoints(point3s);

                                                    //オブジェクトを削除します。
                                                    DBObject obj = tr.GetObject(acObjId, OpenMode.ForWrite);
                                                    obj.Erase();
                                                }


                                            }// 点ごと囲み終わり
                                             // 全体捜し終わり
                                            tr.Commit();
                                        } // 点の削除終わり
                                    } // 点見つかった終了

                                    using (ResultBuffer acRbToBlock82 = new ResultBuffer())
                                    {
                                        acRbToBlock82.Add(
                 new TypedValue((int)LispDataType.Text, "U")
                 );

                                        acedCmd(acRbToBlock82.ResbufObject);
                                    }
                                    Trans3.Commit();
                                    // The start point becomes the origin of the link move into the
                                    // first ring.
                                    X_Before = PointX3.Value.X;
                                    Y_Before = PointX3.Value.Y;
                                }


                                // dk starts 0.01 short of dd5. If dd5 is below 0.01 the loop body
                                // never runs, and the outline produces no records and no cutting
                                // moves.
                                dk = dd5 - 0.01;
                                // cc2 starts empty for this outline's rings.
                                cc2.Clear();

                                // オフセットをする
                                while (0.0 <= dk)
                                {
                                    // Each ring gets its own transaction. OFFSET runs, the newest
                                    // entity is taken as the ring and coloured, and its records
                                    // are appended to cc2.
                                    using (Transaction Trans4 = acCurDb2.TransactionManager.StartTransaction())
                                    {
                                        // コマンドでオフセットの実行
                                        using (ResultBuffer acRbToBlock3 = new ResultBuffer())
                                        {
                                            // The tokens run OFFSET with distance dk on the picked
                                            // polyline, give acPtStart as the side to offset
                                            // toward, and end the command with an empty token.
                                            acRbToBlock3.Add(
                    new TypedValue((int)LispDataType.Text, "_offset")
                    );
                                            acRbToBlock3.Add(
                                              new TypedValue((int)LispDataType.Double, dk)
                                                );
                                            acRbToBlock3.Add(
                    new TypedValue((int)LispDataType.ObjectId, (ObjectId)res.ObjectId)
                       );

                                            acRbToBlock3.Add(
                                              new TypedValue((int)LispDataType.Point3d, acPtStart)
                                                );
                                            acRbToBlock3.Add(
                                              new TypedValue((int)LispDataType.Text, "")
                                                );

                                            acedCmd(acRbToBlock3.ResbufObject);
                                        }
                                        // Only the first ring uses dd5 - 0.01. dk is then raised
                                        // to dd5, so the later subtraction counts from the full
                                        // distance. Example: dd5 = 10 and spacing 3 give rings at
                                        // 9.99, 7, 4, 1 and finally 0.0001.
                                        if (dk == dd5 - 0.01)
                                        {
                                            dk = dk + 0.01;
                                        }


                                        Document doc2 = Application.DocumentManager.MdiActiveDocument;
                                        Editor ed2 = doc2.Editor;

                                        // SelectLast returns the most recently created entity,
                                        // which is read as the ring just made by OFFSET.
                                        res2 = ed2.SelectLast();

                                        mage2 = 0;
                                        ss = 0;


                                        //=================================　捜した
                                        temp = Trans4.GetObject(res2.Value[0].ObjectId, OpenMode.ForRead, false) as Polyline;
                                        // If the newest entity is not a Polyline, the command
                                        // ends, and the NC file is closed without a trailer.
                                        if (temp == null)
                                        {
                                            ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                            return;
                                        }
                                        // The ring is opened for write only to set colour 3, then
                                        // returned to read mode for the scan.
                                        temp.UpgradeOpen();
                                        temp.ColorIndex = 3;
                                        temp.DowngradeOpen();

                                        // Before a ring's segments, a straight link record is
                                        // added. It runs from X_Before/Y_Before (the start point
                                        // for the first ring, the previous ring's last scanned
                                        // vertex afterwards) to the ring's vertex 0.
                                        if (direction == 1)
                                        {
                                            cc3.Add(temp.GetPoint3dAt(0).X.ToString("0.000"));
                                            cc3.Add(temp.GetPoint3dAt(0).Y.ToString("0.000"));
                                            cc3.Add(X_Before.ToString("0.000"));
                                            cc3.Add(Y_Before.ToString("0.000"));

                                            cc3.Add("9999.999");
                                            cc3.Add("9999.999");

                                            cc3.Add("0.000");
                                            cc3.Add("0.000");
                                            cc3.Add("0.000");
                                        }
                                        else
                                        {
                                            // For direction 2 the link record is written already
                                            // in reversed field order, because it goes straight
                                            // into cc2 while only the ring's own records are
                                            // reversed as a list. Read back through the direction
                                            // 2 mapping and swap, it still targets vertex 0,
                                            // coming from X_Before/Y_Before.
                                            cc3.Add("0.000");
                                            cc3.Add("0.000");
                                            cc3.Add("0.000");


                                            cc3.Add("9999.999");
                                            cc3.Add("9999.999");

                                            cc3.Add(temp.GetPoint3dAt(0).Y.ToString("0.000"));
                                            cc3.Add(temp.GetPoint3dAt(0).X.ToString("0.000"));
                                            cc3.Add(Y_Before.ToString("0.000"));
                                            cc3.Add(X_Before.ToString("0.000"));
                                        }
                                        // The link record is placed in cc2 ahead of the ring's
                                        // segment records, so replay cuts the link before the
                                        // ring.
                                        cc2.AddRange(cc3);
                                        cc3.Clear();



                                        // 頂点を表示
                                        for (i = 0; i <= temp.NumberOfVertices - 1; i++)
                                        {

                                            // 線形要素の種類を調べる
                                            SegmentType st = temp.GetSegmentType(i);

                                            // 円弧を取得
                                            CircularArc3d itemArc2 = temp.GetArcSegmentAt(i);

                                            // This scan repeats the record building for the ring
                                            // and writes into cc3. ss was reset, so x0/y0 become
                                            // the ring's own vertex 0 and close its last segment.
                                            if (ss != 0)
                                            {
                                                x21 = x4;
                                                y21 = y4;
                                            }
                                            else
                                            {
                                                x21 = temp.GetPoint3dAt(i).X;
                                                y21 = temp.GetPoint3dAt(i).Y;
                                            }

                                            ap = Polar2Points(new Point2d(itemArc2.Center.X, itemArc2.Center.Y), 0, 10.0);
                                            Vector2d vec007 = new Point2d(itemArc2.Center.X, itemArc2.Center.Y).GetVectorTo(ap);

                                            Vector2d vec000 = new Point2d(itemArc2.Center.X, itemArc2.Center.Y).GetVectorTo(new Point2d(x21, y21));
                                            Vector2d vec002 = vec000;

                                            if (i == temp.NumberOfVertices - 1)
                                            {
                                                vec002 = new Point2d(itemArc2.Center.X, itemArc2.Center.Y).GetVectorTo(new Point2d(x0, y0));
                                            }
                                            else
                                            {
                                                vec002 = new Point2d(itemArc2.Center.X, itemArc2.Center.Y).GetVectorTo(new Point2d(temp.GetPoint3dAt(i + 1).X, temp.GetPoint3dAt(i + 1).Y));

                                            }

                                            ang1 = vec007.GetAngleTo(vec000);
                                            ang3 = vec007.GetAngleTo(vec002);

                                            dx = x21 - itemArc2.Center.X;
                                            dy = y21 - itemArc2.Center.Y;

                                            if (dy <= 0)
                                            {
                                                ang1 = 6.28318 - ang1;
                                                ang3 = 6.28318 - ang3;
                                            }
                                            if (dy > 0 && ang1 > 3.14159)
                                            {
                                                ang1 = 6.28318 - ang1;
                                                ang3 = 6.28318 - ang3;
                                            }

                                            ap = Polar2Points(new Point2d(itemArc2.Center.X, itemArc2.Center.Y),
                                                ang1 + itemArc2.EndAngle, itemArc2.Radius);

                                            // Same straight-segment test and record layout as in
                                            // the scan of the picked outline.
                                            if (itemArc2.Radius == 1.0 && itemArc2.Center.X == 0.0 && itemArc2.Center.Y == 0.0)
                                            {
                                                if (i == temp.NumberOfVertices - 1)
                                                {

                                                    cc3.Add(x0.ToString("0.000"));
                                                    cc3.Add(y0.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    cc3.Add(temp.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    cc3.Add(temp.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }

                                                cc3.Add(temp.GetPoint3dAt(i).X.ToString("0.000"));
                                                cc3.Add(temp.GetPoint3dAt(i).Y.ToString("0.000"));


                                                cc3.Add("9999.999");
                                                cc3.Add("9999.999");
                                                if (i == temp.NumberOfVertices - 1)
                                                {
                                                    cc3.Add("0.001");
                                                    cc3.Add("0.001");
                                                    cc3.Add("0.001");
                                                }
                                                else
                                                {
                                                    cc3.Add("0.000");
                                                    cc3.Add("0.000");
                                                    cc3.Add("0.000");
                                                }

                                            }
                                            else
                                            {
                                                if (i == temp.NumberOfVertices - 1)
                                                {

                                                    cc3.Add(x0.ToString("0.000"));
                                                    cc3.Add(y0.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    cc3.Add(temp.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    cc3.Add(temp.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }

                                                cc3.Add(temp.GetPoint3dAt(i).X.ToString("0.000"));
                                                cc3.Add(temp.GetPoint3dAt(i).Y.ToString("0.000"));


                                                cc3.Add(itemArc2.Center.X.ToString("0.000"));
                                                cc3.Add(itemArc2.Center.Y.ToString("0.000"));
                                                cc3.Add(ang1.ToString("0.000"));
                                                cc3.Add(itemArc2.Radius.ToString("0.000"));
                                                cc3.Add(itemArc2.EndAngle.ToString("0.000"));

                                            }

                                            if (ss == 0)
                                            {
                                                x0 = temp.GetPoint3dAt(i).X;
                                                y0 = temp.GetPoint3dAt(i).Y;

                                                ss++;
                                            }


                                            if (i == temp.NumberOfVertices - 1)
                                            {
                                                x4 = temp.GetPoint3dAt(i).X;
                                                y4 = temp.GetPoint3dAt(i).Y;
                                            }
                                            else
                                            {
                                                x4 = temp.GetPoint3dAt(i + 1).X;
                                                y4 = temp.GetPoint3dAt(i + 1).Y;
                                            }
                                            // These end as the ring's last vertex, which is where
                                            // the next ring's link record starts.
                                            X_Before = temp.GetPoint3dAt(i).X;
                                            Y_Before = temp.GetPoint3dAt(i).Y;

                                        }
                                        y = 0;

                                        // Reversing the list reverses both the order of the
                                        // segments and the fields inside each record: [ex, ey, sx,
                                        // sy, cx, cy, a, r, e] becomes [e, r, a, cy, cx, sy, sx,
                                        // ey, ex]. The direction 2 mapping in replay reads this
                                        // layout back, and the ring is then cut backward.
                                        if (direction == 2)
                                        {
                                            cc3.Reverse();
                                        }
                                        y = 0;
                                        cc2.AddRange(cc3);
                                        cc3.Clear();
                                        Trans4.Commit();
                                    } // データ格納終わり、出力開始へ行く

                                    // Once dk first goes negative, mu lets one more ring run at
                                    // 0.0001. The next subtraction leaves dk negative with mu
                                    // already set, and the loop ends.
                                    dk = dk - offsetSpacing;
                                    if (dk < 0 && mu == 0)
                                    {
                                        dk = 0.0001;
                                        mu = 1;
                                    }


                                }
                                // while終了orオフセット終わり

                                mu = 0;
                                // cc3 becomes a copy of cc2, and replay reads only from cc3.
                                cc3.Clear();
                                cc3.AddRange(cc2);

                                //加工ループ
                                z88 = startHeight;



                                // Runs for the first outline of the file only.
                                if (headerWritten == 0)
                                {
                                    // The header writes the % delimiter, G90 for absolute
                                    // coordinates, and G92 to set the current position to the
                                    // setting point at rapid height. It follows with the spindle
                                    // speed and M03, coolant M08, the feed rate, and a G00 move to
                                    // the setting point at rapid height.
                                    swsa.WriteLine("%");
                                    swsa.WriteLine("G90");
                                    // Example: origin (100, 50), setting point (120, 40) and rapid
                                    // height 50 give G92X20.000Y-10.000Z50.000.
                                    swsa.WriteLine("G92X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                                        PointX42.Value.X - acPtOne.X, PointX42.Value.Y - acPtOne.Y, rapidHeight);
                                    // S here and F below use the format 0, so the values are
                                    // printed rounded to whole numbers.
                                    swsa.WriteLine("S{0:0}", spindleSpeed);
                                    swsa.WriteLine("M03");
                                    swsa.WriteLine("M08");
                                    swsa.WriteLine("F{0:0}", feedRate);
                                    swsa.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                                        PointX42.Value.X - acPtOne.X, PointX42.Value.Y - acPtOne.Y, rapidHeight);
                                    headerWritten = 1;
                                }

                                s11 = 1;
                                // x4/y4 start each replay at 999 and are rewritten as records are
                                // processed.
                                x4 = 999.0;
                                y4 = 999.0;
                                s1111 = 0;
                                mage = 0;
                                // Depth and clamp flag restart for each outline, so each outline
                                // is cut through its full depth range.
                                z88 = startHeight;
                                endDepthClamped = 0;

                                // Each pass replays every ring record at depth z88. The depth
                                // moves by depthStep until it drops below endHeight.
                                while (z88 >= endHeight)
                                {
                                    if (s11 == 2)
                                    {
                                        y = 0;
                                    }

                                    if (s11 == 1 && y == 1)
                                    {
                                        y = 2;
                                    }

                                    if (s11 == 1 && y == 3)
                                    {
                                        y = 2;
                                    }

                                    s1111 = 0;


                                    // Each string is one field. A record is acted on only after
                                    // its ninth field has been read.
                                    foreach (string item in cc3)
                                    {
                                        // With direction 1 the fields map in stored order to x1,
                                        // y1, x2, y2, cx, cy, sa, cr, ea. Since records store the
                                        // end first, x1/y1 is the segment end, the target, and
                                        // x2/y2 its start. With direction 2 the reversed layout
                                        // maps to ea, cr, sa, cy, cx, y2, x2, y1, x1, so the same
                                        // variables receive the same geometric fields.
                                        if (n == 0)
                                        {
                                            if (direction == 1)
                                            {
                                                x1 = double.Parse(item);
                                            }
                                            else
                                            {
                                                ea = double.Parse(item);
                                            }

                                            n = 1;
                                        }
                                        else if (n == 1)
                                        {
                                            if (direction == 1)
                                            {
                                                y1 = double.Parse(item);
                                            }
                                            else
                                            {
                                                cr = double.Parse(item);
                                            }

                                            n = 2;
                                        }
                                        else if (n == 2)
                                        {
                                            if (direction == 1)
                                            {
                                                x2 = double.Parse(item);
                                            }
                                            else
                                            {
                                                sa = double.Parse(item);
                                            }

                                            n = 3;
                                        }
                                        else if (n == 3)
                                        {
                                            if (direction == 1)
                                            {
                                                y2 = double.Parse(item);
                                            }
                                            else
                                            {
                                                cy = double.Parse(item);
                                            }

                                            n = 4;
                                        }
                                        else if (n == 4)
                                        {
                                            // Field five is the centre X in both layouts, because
                                            // it sits in the middle of the nine-field record and
                                            // does not move when the record is reversed.
                                            cx = double.Parse(item);

                                            n = 5;
                                        }
                                        else if (n == 5)
                                        {
                                            if (direction == 1)
                                            {
                                                cy = double.Parse(item);
                                            }
                                            else
                                            {
                                                y2 = double.Parse(item);
                                            }

                                            n = 6;
                                        }
                                        else if (n == 6)
                                        {
                                            if (direction == 1)
                                            {
                                                sa = double.Parse(item);
                                            }
                                            else
                                            {
                                                x2 = double.Parse(item);
                                            }

                                            n = 7;
                                        }
                                        else if (n == 7)
                                        {
                                            if (direction == 1)
                                            {
                                                cr = double.Parse(item);
                                            }
                                            else
                                            {
                                                y1 = double.Parse(item);
                                            }

                                            n = 8;
                                        }
                                        else if (n == 8)
                                        {
                                            if (direction == 1)
                                            {
                                                ea = double.Parse(item);
                                            }
                                            else
                                            {
                                                x1 = double.Parse(item);
                                            }

                                            // Resetting n closes one record. The code below acts
                                            // on the nine fields just read.
                                            n = 0;
                                            // s1111 limits the rapid approach and plunge to the
                                            // first record of each depth pass. The approach goes
                                            // above the start point, to startHeight + 5, then feeds down
                                            // to z88.
                                            if (s1111 == 0)
                                            {
                                                ed.WriteMessage("\nNCデータ作成中です。お待ちください。");

                                                // Direction 1 approaches x2/y2 and direction 2
                                                // approaches x1/y1. Before the swap below, both name
                                                // the point the first record starts cutting from;
                                                // for the link record that is the start point S. The
                                                // XY line has no G code, so it follows the modal G00
                                                // from the header or the last retract.
                                                if (direction == 1)
                                                {
                                                    swsa.WriteLine("X{0:0.000}Y{1:0.000}",
                                                        x2 - acPtOne.X, y2 - acPtOne.Y);
                                                    swsa.WriteLine("Z{0:0.000}", startHeight + 5.0);
                                                    swsa.WriteLine("G01Z{0:0.000}", z88);
                                                }
                                                else
                                                {
                                                    // In direction 2, a closing straight segment (0.001
                                                    // triple) at the head of a pass gets no approach.
                                                    // The link record has a 0.000 triple, so it is
                                                    // approached normally.
                                                    if (cx == 9999.999 && cy == 9999.999)
                                                    {
                                                        if (!(sa == 0.001 && cr == 0.001 && ea == 0.001))
                                                        {
                                                            swsa.WriteLine("X{0:0.000}Y{1:0.000}",
                                                                 x1 - acPtOne.X, y1 - acPtOne.Y);
                                                            swsa.WriteLine("Z{0:0.000}", startHeight + 5.0);
                                                            swsa.WriteLine("G01Z{0:0.000}", z88);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        swsa.WriteLine("X{0:0.000}Y{1:0.000}",
                                                             x1 - acPtOne.X, y1 - acPtOne.Y);
                                                        swsa.WriteLine("Z{0:0.000}", startHeight + 5.0);
                                                        swsa.WriteLine("G01Z{0:0.000}", z88);
                                                    }
                                                }

                                                mage = 0;
                                                y = 1;

                                            }

                                            s1111 = 1;
                                            if (s11 == 1 && y == 2)
                                            {
                                                y = 3;
                                            }

                                            // Direction 2 swaps the two points, using x4/y4 as
                                            // temporary storage. x1/y1, the target written to the
                                            // file, becomes the segment start and x2/y2 the
                                            // segment end, so each segment is cut backward.
                                            if (direction == 2)
                                            {
                                                x4 = x2;
                                                y4 = y2;
                                                x2 = x1;
                                                y2 = y1;
                                                x1 = x4;
                                                y1 = y4;
                                            }
                                            else
                                            {
                                                // In direction 1 the points keep their roles, with
                                                // x1/y1 as the segment end and target.
                                                x4 = x1;
                                                y4 = y1;
                                            }


                                            // Centre fields of 9999.999 mark a straight record.
                                            // The same text parsed back gives the same double as
                                            // the literal, so the exact comparison matches.
                                            if (cx == 9999.999 && cy == 9999.999)
                                            {
                                                // The 0.001 triple marks a ring's closing segment,
                                                // which has extra conditions. Link records and other
                                                // straight segments go to the plain linear branch
                                                // further below.
                                                if (sa == 0.001 && cr == 0.001 && ea == 0.001)
                                                {
                                                    if (direction == 1)
                                                    {
                                                        // In direction 1 the closing move to vertex 0 is
                                                        // written only when that vertex is not exactly (0,
                                                        // 0) in drawing coordinates and s11 is 1.
                                                        if (!(x1 == 0d && y1 == 0d))
                                                        {
                                                            if (s11 == 1)
                                                            {
                                                                // If compensation was already written in this pass,
                                                                // the move is plain G01. Otherwise G40, or G41/G42
                                                                // with D1, is written with it and mage is set.
                                                                if (mage == 1)
                                                                {
                                                                    swsa.WriteLine("G01X{0:0.000}Y{1:0.000}",
                                                                         x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                }
                                                                else
                                                                {
                                                                    if (qz88 == 0)
                                                                    {
                                                                        swsa.WriteLine("G40G01X{0:0.000}Y{1:0.000}",
                                                                             x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                    }
                                                                    if (qz88 == 1)
                                                                    {
                                                                        swsa.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1",
                                                                             x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                    }
                                                                    if (qz88 == 2)
                                                                    {
                                                                        swsa.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1",
                                                                             x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                    }

                                                                    mage = 1;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // In direction 2, a closing segment whose target is
                                                        // exactly (0, 0) is followed, once compensation is
                                                        // on, by a second block repeating the current depth.
                                                        if (x1 == 0d && y1 == 0d)
                                                        {
                                                            if (mage == 1)
                                                            {
                                                                swsa.WriteLine("G01X{0:0.000}Y{1:0.000}",
                                                                     x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                swsa.WriteLine("G01Z{0:0.000}", z88);
                                                            }
                                                            else
                                                            {
                                                                if (qz88 == 0)
                                                                {
                                                                    swsa.WriteLine("G40G01X{0:0.000}Y{1:0.000}",
                                                                         x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                }
                                                                if (qz88 == 1)
                                                                {
                                                                    swsa.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1",
                                                                         x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                }
                                                                if (qz88 == 2)
                                                                {
                                                                    swsa.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1",
                                                                         x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                }

                                                                mage = 1;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (s11 == 2)
                                                            {
                                                                if (mage == 1)
                                                                {
                                                                    swsa.WriteLine("G01X{0:0.000}Y{1:0.000}",
                                                                         x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                }
                                                                else
                                                                {
                                                                    if (qz88 == 0)
                                                                    {
                                                                        swsa.WriteLine("G40G01X{0:0.000}Y{1:0.000}",
                                                                             x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                    }
                                                                    if (qz88 == 1)
                                                                    {
                                                                        swsa.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1",
                                                                             x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                    }
                                                                    if (qz88 == 2)
                                                                    {
                                                                        swsa.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1",
                                                                             x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                    }

                                                                    mage = 1;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // This block has no G code, so it carries the modal
                                                                // motion mode of the previous block.
                                                                if (mage == 1)
                                                                {
                                                                    swsa.WriteLine("X{0:0.000}Y{1:0.000}",
                                                                         x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                }
                                                                else
                                                                {
                                                                    if (qz88 == 0)
                                                                    {
                                                                        swsa.WriteLine("G40G01X{0:0.000}Y{1:0.000}",
                                                                            x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                    }
                                                                    if (qz88 == 1)
                                                                    {
                                                                        swsa.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1",
                                                                            x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                    }
                                                                    if (qz88 == 2)
                                                                    {
                                                                        swsa.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1",
                                                                            x1 - acPtOne.X, y1 - acPtOne.Y);
                                                                    }

                                                                    mage = 1;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // Link records and straight segments that do not
                                                    // close a ring land here. Each becomes a G01 to
                                                    // x1/y1, with the compensation code on the first
                                                    // such move of the pass.
                                                    if (mage == 1)
                                                    {
                                                        swsa.WriteLine("G01X{0:0.000}Y{1:0.000}",
                                                             x1 - acPtOne.X, y1 - acPtOne.Y);
                                                    }
                                                    else
                                                    {
                                                        if (qz88 == 0)
                                                        {
                                                            swsa.WriteLine("G40G01X{0:0.000}Y{1:0.000}",
                                                                x1 - acPtOne.X, y1 - acPtOne.Y);
                                                        }
                                                        if (qz88 == 1)
                                                        {
                                                            swsa.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1",
                                                                x1 - acPtOne.X, y1 - acPtOne.Y);
                                                        }
                                                        if (qz88 == 2)
                                                        {
                                                            swsa.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1",
                                                                x1 - acPtOne.X, y1 - acPtOne.Y);
                                                        }

                                                        mage = 1;
                                                    }
                                                }
                                                x4 = x1;
                                                y4 = y1;
                                            }
                                            else
                                            {
                                                //円弧
                                                Point2d sumAnglePoint = Polar2Points(new Point2d(cx, cy), sa + ea, cr);
                                                // Polar2Points is given the centre, radius cr and
                                                // the angles sa + ea and sa - ea. The arc direction
                                                // is chosen by whether the tested endpoint lies
                                                // within 0.1 in both X and Y of the resulting point.
                                                Point2d diffAnglePoint = Polar2Points(new Point2d(cx, cy), sa - ea, cr);

                                                if (direction == 1)
                                                {
                                                    // In direction 1, a target inside that box around
                                                    // sumAnglePoint is written as G03 and anything else
                                                    // as G02.
                                                    if (x1 > sumAnglePoint.X - 0.1 && x1 < sumAnglePoint.X + 0.1 && y1 > sumAnglePoint.Y - 0.1 && y1 < sumAnglePoint.Y + 0.1)
                                                    {
                                                        swsa.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}",
                                                            x1 - acPtOne.X, y1 - acPtOne.Y, (cx - x2), (cy - y2));

                                                        x4 = x1;
                                                        y4 = y1;
                                                    }
                                                    else
                                                    {
                                                        swsa.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}",
                                                            x1 - acPtOne.X, y1 - acPtOne.Y, (cx - x2), (cy - y2));

                                                        x4 = x1;
                                                        y4 = y1;
                                                    }
                                                }
                                                else
                                                {
                                                    // Direction 2 tests x2/y2, which after the swap is
                                                    // the original segment end, against diffAnglePoint.
                                                    // Inside the box gives G03, otherwise G02.
                                                    if (x2 > diffAnglePoint.X - 0.1 && x2 < diffAnglePoint.X + 0.1 && y2 > diffAnglePoint.Y - 0.1 && y2 < diffAnglePoint.Y + 0.1)
                                                    {
                                                        swsa.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}",
                                                            x1 - acPtOne.X, y1 - acPtOne.Y, (cx - x2), (cy - y2));
                                                        x4 = x1;
                                                        y4 = y1;
                                                    }
                                                    else
                                                    {
                                                        swsa.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}",
                                                        x1 - acPtOne.X, y1 - acPtOne.Y, (cx - x2), (cy - y2));
                                                        x4 = x1;
                                                        y4 = y1;
                                                    }
                                                }
                                            }

                                        }
                                    }

                                    // depthStep is negative, so adding it lowers the depth.
                                    z88 = z88 + depthStep;
                                    // The depth is clamped to the end height once, when the last
                                    // pass was still above it, so the final pass cuts at exactly endHeight.
                                    if (endHeight > z88 && endDepthClamped == 0 && z88 - depthStep > endHeight)
                                    {
                                        // Example: start 0, end -5, step -2 gives passes at 0, -2
                                        // and -4; -6 is then clamped to -5 for a last pass, and -7
                                        // ends the loop. With end -4 the pass at -4 is the last
                                        // one and -6 is not clamped, because the previous depth
                                        // was not above endHeight.
                                        z88 = endHeight;
                                        endDepthClamped = 1;
                                    }

                                    // G40 after each pass cancels compensation before the retract,
                                    // and the next pass's first linear move applies it again.
                                    swsa.WriteLine("G40");

                                    //繰り返し加工するため、早送りを入れる
                                    swsa.WriteLine("G00Z{0, 0:F3}", rapidHeight);

                                }

                                // This pick decides whether another outline follows. Cancelling,
                                // or picking an entity that is not an LWPOLYLINE, ends the loop
                                // and leads to the trailer.
                                per = ed.GetEntity(peo);
                                // cc3 is emptied so the next outline's replay data starts from
                                // nothing; cc2 is cleared when its offset stage begins.
                                cc3.Clear();
                            } // 始まり終わり



                            // Trailer: M05 stops the spindle, M09 turns coolant off, M30 ends the
                            // program, and a closing % follows.
                            swsa.WriteLine("M05");
                            swsa.WriteLine("M09");
                            swsa.WriteLine("M30");
                            swsa.WriteLine("%");
                            swsa.Close();
                        }

                        // One more U is sent after the NC file is closed.
                        using (ResultBuffer acRbToBlock722 = new ResultBuffer())
                        {
                            acRbToBlock722.Add(
                            new TypedValue((int)LispDataType.Text, "U")
                            );

                            acedCmd(acRbToBlock722.ResbufObject);
                        }
                    } // if ok
                } // pr8 oK
                // These closing messages print whenever the date gate passed and no earlier return
                // was taken, including after a cancelled file dialog or a non-OK parameter dialog.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-POK");
                ed.WriteMessage("\n終了します");
            }//if呼び終わり
            else
            {
                // Shown instead of running anything when the current year and month match neither
                // hard-coded pair.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
            }//if else終わり
        }
    }
}
