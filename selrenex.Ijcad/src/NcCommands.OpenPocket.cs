/*
 * Implements the NC-POK1 command, which turns picked lightweight polylines into a G-code program
 * that cuts an open shape through a series of offset copies at several depths. The command first
 * collects the origin, cutting settings and compensation mode, lets the user edit them in Form5,
 * and writes a summary text file. It then opens the NC file, writes the header once, and handles
 * polylines one pick at a time. For each pick it labels one end A, asks for the cutting direction
 * and a start point S, and uses MEASURE points to find how far S is from the outline. It then
 * repeatedly runs OFFSET, turns each copy into nine-field string records, and writes them as
 * G01/G02/G03 moves at every depth from the start height to the end height. Many locals are shared
 * across these loops: xa/ya, xbase/ybase, xc/yc, arcCount and fieldIndex carry values from one
 * step to the next.
 */
using System;
using System.IO;
using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.EditorInput;
using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.Geometry;
using selrenex;
using System.Collections.Generic;


namespace selrenex
{
    public partial class NcCommands : Form1
    {
        //体験版

        [CommandMethod("NC-POK1")]
        public void GenerateOpenPocket()
        {

            // Form5 holds the settings as strings in its testData fields. Each prompt below fills
            // one field, and the dialog lets the user edit them. The values parsed from the dialog
            // after it closes, not the prompt replies, drive both output files.
            Form5 frm5 = new Form5();

            // Form6 is shown only when the chosen NC file already exists. A Cancel result from it
            // ends the command before either output file is opened.
            Form6 overwriteDialog = new Form6();

            // startPickX/startPickY hold the S point picked for the current polyline. Every depth
            // pass begins with a move over this point, written relative to the origin pt_s.
            double startPickX = 0.0;
            double startPickY = 0.0;
            // endX through arcEndAngle receive the nine fields of one segment record as the depth
            // loop parses mr2. In polyline order the fields are end X, end Y, start X, start Y,
            // center X, center Y, angle, radius and end angle.
            double endX = 0;
            double startX = 0;
            double centerX = 0;
            // labelZ is the Z of the picked polyline's first vertex and is used as the insertion Z
            // of the A label.
            double labelZ = 0;
            // offsetDist is the distance passed to each OFFSET command. It starts at minDist and
            // shrinks by the offset pitch after every pass.
            double offsetDist;
            double endY = 0;
            double startY = 0;
            double centerY = 0;
            double arcAngle = 0;
            double arcRadius = 0;
            double angleNow = 0;
            double angleNext = 0;
            double arcEndAngle = 0;
            double xb = 0.0;
            double yb = 0.0;
            // fieldIndex cycles 0 to 8 over the strings of mr2 and is not reset between lists.
            // Every record adds exactly nine strings, so it is back at 0 at the end of each list
            // and stays lined up with record boundaries.
            int fieldIndex = 0;
            int a = 0;
            int pointCount = 0;
            // headerDone becomes 1 after the first offset pass writes the program header, so the
            // header appears once per NC file even when several polylines are processed.
            int headerDone = 0;
            Point2d cpt;
            string summaryFileName;
            Polyline acPoly2;
            // minDist ends up as the XY distance from S to the nearest MEASURE point on the picked
            // polyline. It is the first offset distance.
            double minDist = 0;
            double dist = 0;
            double xa = 0.0;
            double ya = 0.0;
            // xbase/ybase hold the vertex handled on the arcCount == 0 branch of a vertex loop.
            // The record for the last vertex uses them as its end point, so the record list runs
            // back to that vertex.
            double xbase = 0;
            double ybase = 0;
            double offsetX = 0;
            double offsetY = 0;
            double xc = 0.0;
            double yc = 0.0;
            // zohigh is the depth of the current pass in the depth loop. It starts at the start
            // height and moves by the negative step after each pass.
            double zohigh = 0;
            int j = 0;
            // arcCount selects the branch in the vertex loops. While it is 0, vertex i is read
            // directly, xbase/ybase are stored and the count goes up. Later vertices use xa/ya,
            // which the previous step left pointing at vertex i.
            int arcCount = 0;
            // direction is 1 or 2 from the direction prompt. It decides the lead-in record layout,
            // whether mr2 is reversed, how parsed fields are mapped, and which arc test is used.
            int direction = 0;
            // clampDone allows the end-height clamp to happen at most once per depth loop, so the
            // loop can end after the clamped pass.
            int clampDone = 0;
            // compFlag becomes 1 once a move carrying the G40/G41/G42 code has been written in the
            // current depth pass. Later straight moves in that pass then use plain G01.
            int compFlag = 0;
            // c is set to 2 before each depth loop and selects which branch of the closing-record
            // logic runs.
            int c = 0;
            // firstRecord is 0 until the first record of a depth pass is complete. That first
            // completion writes the lead-in moves.
            int firstRecord = 0;

            // The active document supplies the database and the editor for every prompt. acCurDb
            // and acCurDb2 both refer to this one database, so transactions on either see the same
            // objects.
            Document acDoc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Database acCurDb2 = acDoc.Database;
            Editor acEd = acDoc.Editor;

            // pt_s is the origin picked first. Every X and Y written to the NC file is a drawing
            // coordinate minus pt_s.X or pt_s.Y.
            Point3d pt_s;
            // ptStart is the S point as a 3D point. It is the side point for each OFFSET, so every
            // copy is made on the S side of the picked polyline.
            Point3d ptStart;

            // Both lists hold segment records as strings, nine strings per record. mr2 is the list
            // the depth loop reads. mr collects the picked outline's records and each lead-in
            // record, and is cleared at the start of every offset pass.
            List<string> mr = new List<string> { };
            List<string> mr2 = new List<string> { };

            // The current year and month feed the trial check just below.
            DateTime now = DateTime.Now;
            int year = now.Year;
            int month = now.Month;
            // zeroPass makes the 0.0001 substitution for offsetDist happen once per polyline. It
            // is set on the first substitution and reset after each polyline is finished.
            int zeroPass = 0;
            // dbpasssheck_Tick becomes 1 only when the current year and month equal one of the two
            // fixed pairs tested below. If it stays 0, the whole command is skipped and only the
            // message box in the final else branch is shown.
            int dbpasssheck_Tick = 0;
            if (0 == dbpasssheck_Tick)
            {
                if ((year == 2025) && (month == 01))
                {
                    dbpasssheck_Tick = 1;
                }
            }
            // The second test runs only when the first did not match. Either match gives the same
            // result, so at most one assignment takes effect.
            if (0 == dbpasssheck_Tick)
            {
                if ((year == 2025) && (month == 02))
                {
                    dbpasssheck_Tick = 1;
                }
            }

            // Check the status.
            if (dbpasssheck_Tick == 1)
            {
                PromptSelectionResult SelectionRes;
                // The file name result is used three times: for the overwrite check, for the
                // summary file name, and as the NC file path.
                PromptFileNameResult pFileNameRes;

                // トランザクションの開始
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    acEd.WriteMessage("\n開形状の自動堀込加工プログラム");
                    // 原点の指定を促す
                    PromptPointOptions pPtOpts = new PromptPointOptions(("\n原点ポイント: "));
                    // 図面上の点の情報を取得する
                    PromptPointResult pPtRes;
                    // The origin pick is the first prompt. On any status other than OK the else
                    // branch returns from inside the using block, so the transaction is disposed
                    // without a commit.
                    pPtRes = acEd.GetPoint(pPtOpts);
                    if (pPtRes.Status == PromptStatus.OK)
                    {
                        // Echoes the picked origin with three decimals per axis.
                        acEd.WriteMessage(("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}"), new object[] { pPtRes.Value.X, pPtRes.Value.Y, pPtRes.Value.Z });

                        // The buffer holds two commands in order. OSNAP is set to none, then TEXT
                        // is given the origin as its insertion point, a height of 5, a rotation of
                        // 0 and the string O, marking the origin in the drawing.
                        using (ResultBuffer rbOSNAP = new ResultBuffer())
                        {
                            rbOSNAP.Add(new TypedValue((int)LispDataType.Text, "osnap"));     //LISP command
                            rbOSNAP.Add(new TypedValue((int)LispDataType.Text, "none"));      //osnap option

                            rbOSNAP.Add(new TypedValue((int)LispDataType.Text, "text"));           //draw a text

                            rbOSNAP.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(pPtRes.Value.X, pPtRes.Value.Y))); //insertion point
                            rbOSNAP.Add(new TypedValue((int)LispDataType.Double, 5));       //font height
                            rbOSNAP.Add(new TypedValue((int)LispDataType.Double, 0));       //angle of rotation

                            rbOSNAP.Add(new TypedValue((int)LispDataType.Text, "O"));             //text string

                            // The buffer goes to acedCmd as a sequence of command tokens, before
                            // the transaction commits.
                            acedCmd(rbOSNAP.ResbufObject);
                        }

                        // pt_s is assigned only on the OK path. The else branch returns, so every
                        // later use sees the picked origin.
                        pt_s = pPtRes.Value;
                        // トランザクションをコミットする
                        acTrans.Commit();
                    }
                    else
                    {
                        // A cancelled or failed origin pick reports its status and ends the
                        // command.
                        acEd.WriteMessage(("\nステータス {0}"), new object[] { pPtRes.Status });

                        return;
                    }
                }

                // Request objects to be selected in the drawing area
                SelectionRes = acEd.SelectImplied();

                // The chosen path becomes the NC file. The same path with .txt added becomes the
                // summary file.
                pFileNameRes = acEd.GetFileNameForOpen("NCデータ作成ファイルを記入");

                acEd.WriteMessage(("\nﾌｧｲﾙ名： {0}"), new object[] { pFileNameRes.StringResult });
                // The path is handed to Form6 before the dialog may be shown.
                overwriteDialog.testData111 = pFileNameRes.StringResult;

                // Only an existing file brings up the overwrite dialog. A new path goes straight
                // on to the status test.
                if (System.IO.File.Exists(pFileNameRes.StringResult))
                {

                    if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        acEd.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                        return;
                    }
                }
                // If the file prompt did not return OK, everything below is skipped and the
                // command goes to the closing U and the end messages.
                if (pFileNameRes.Status == PromptStatus.OK)
                {
                    acEd.WriteMessage(("\n結果は {0} です"), new object[] { pFileNameRes.StringResult });
                    // The extension is added, not replaced. For example, a path ending in part.nc
                    // gives a summary named part.nc.txt next to it.
                    summaryFileName = pFileNameRes.StringResult + ".txt";

                    // Feed is read as an integer and stored with three decimals. For example, 300
                    // becomes "300.000", is parsed back as a double after the dialog, and is
                    // written as F300 in the header.
                    PromptIntegerOptions velocity_options = new PromptIntegerOptions("\n工具送り速度は:");
                    PromptIntegerResult pResult1 = acEd.GetInteger(velocity_options);

                    if (pResult1.Status == PromptStatus.OK)
                    {
                        // Each echo below shows the value the user typed, before any dialog edit.
                        acEd.WriteMessage(("\n結果は {0} です"), new object[] { pResult1.Value });
                        frm5.testData1 = pResult1.Value.ToString("0.000");
                    }
                    else
                    {
                        acEd.WriteMessage(("\nステータス {0}"), new object[] { pResult1.Status });
                        return;
                    }

                    // Spindle speed follows the same path as feed. For example, 1200 is stored as
                    // "1200.000", parsed as a double, and written as S1200 by the {0:0} format.
                    PromptIntegerOptions pIntOpts = new PromptIntegerOptions("\n工具回転数は:");
                    PromptIntegerResult pIntRes = acEd.GetInteger(pIntOpts);
                    if (pIntRes.Status == PromptStatus.OK)
                    {
                        acEd.WriteMessage("\n結果は {0} です", pIntRes.Value);
                        frm5.testData2 = pIntRes.Value.ToString("0.000");
                    }
                    else
                    {
                        acEd.WriteMessage("\nステータス {0}", pIntRes.Status);
                        return;
                    }



                    // The rapid height is used in three places: the G92 and G00 header lines, and
                    // the G00Z line written after every depth pass.
                    PromptDoubleOptions pDblOpts = new PromptDoubleOptions("\n早送り高さは:");
                    PromptDoubleResult pDblRes1 = acEd.GetDouble(pDblOpts);
                    if (pDblRes1.Status == PromptStatus.OK)
                    {
                        acEd.WriteMessage("\n結果は {0} です", pDblRes1.Value);
                        frm5.testData3 = pDblRes1.Value.ToString("0.000");
                    }
                    else
                    {
                        acEd.WriteMessage("\nステータス {0}", pDblRes1.Status);
                        return;
                    }

                    // The start height is the depth of the first pass. The tool drops to 5 above
                    // it before feeding down to the current depth.
                    PromptDoubleOptions pDblOpts2 = new PromptDoubleOptions("\n加工開始高さは:");
                    PromptDoubleResult pDbl2 = acEd.GetDouble(pDblOpts2);
                    if (pDbl2.Status == PromptStatus.OK)
                    {
                        acEd.WriteMessage("\n結果は {0} です", pDbl2.Value);
                        frm5.testData4 = pDbl2.Value.ToString("0.000");
                    }
                    else
                    {
                        acEd.WriteMessage("\nステータス {0}", pDbl2.Status);
                        return;
                    }

                    // The end height is the lowest depth. The depth loop runs while the current
                    // depth is still at or above it.
                    PromptDoubleOptions pDblOpts3 = new PromptDoubleOptions("\n加工終了高さは:");
                    PromptDoubleResult pDbl3 = acEd.GetDouble(pDblOpts3);
                    if (pDbl3.Status == PromptStatus.OK)
                    {
                        acEd.WriteMessage("\n結果は {0} です", pDbl3.Value);
                        frm5.testData5 = pDbl3.Value.ToString("0.000");
                    }
                    else
                    {
                        acEd.WriteMessage("\nステータス {0}", pDbl3.Status);
                        return;
                    }

                    // The step is added to the current depth after each pass. After the dialog it
                    // must be negative, for example -0.5.
                    PromptDoubleOptions pDblOpts4 = new PromptDoubleOptions("\n加工ｽﾃｯﾌﾟは:");
                    PromptDoubleResult pDbl4 = acEd.GetDouble(pDblOpts4);
                    if (pDbl4.Status == PromptStatus.OK)
                    {
                        acEd.WriteMessage("\n結果は {0} です", pDbl4.Value);
                        frm5.testData6 = pDbl4.Value.ToString("0.000");
                    }
                    else
                    {
                        acEd.WriteMessage("\nステータス {0}", pDbl4.Status);
                        return;
                    }

                    // The coordinate-system point is picked with a dashed rubber band from the
                    // origin, and only its offset from the origin is stored. For example, origin
                    // (100,50) and pick (130,70) store "30.000" and "20.000".
                    PromptPointOptions pPtOpts4 = new PromptPointOptions(("\n座標系設定ポイント: "));
                    pPtOpts4.BasePoint = pt_s;
                    pPtOpts4.UseBasePoint = true;
                    pPtOpts4.UseDashedLine = true;

                    PromptPointResult pPtRes4;
                    pPtRes4 = acEd.GetPoint(pPtOpts4);

                    if (pPtRes4.Status == PromptStatus.OK)
                    {
                        // The echo shows the picked X and Y with the rapid height as Z, not the Z
                        // of the picked point.
                        acEd.WriteMessage(("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}"), new object[] { pPtRes4.Value.X, pPtRes4.Value.Y, pDblRes1.Value });

                        frm5.testData7 = (pPtRes4.Value.X - pt_s.X).ToString("0.000");
                        frm5.testData8 = (pPtRes4.Value.Y - pt_s.Y).ToString("0.000");
                    }
                    else
                    {
                        acEd.WriteMessage(("\nステータス {0}"), new object[] { pPtRes4.Status });
                        return;
                    }

                    // The offset pitch is the distance between successive offset copies. After the
                    // dialog it must be positive.
                    PromptDoubleOptions pDblOpts11 = new PromptDoubleOptions("\nｵﾌｾｯﾄ間隔は:");
                    PromptDoubleResult pDblRes11 = acEd.GetDouble(pDblOpts11);

                    if (pDblRes11.Status == PromptStatus.OK)
                    {
                        frm5.testData9 = pDblRes11.Value.ToString("0.000");
                        acEd.WriteMessage(("\n結果は {0} です"), new object[] { pDblRes11.Value });

                    }
                    else
                    {
                        acEd.WriteMessage(("\nステータス {0}"), new object[] { pDblRes11.Status });
                        return;
                    }

                    // The mode is read as a double. It is then stored with ToString and parsed
                    // with int.Parse after Form5 closes. A reply other than 0, 1 or 2, such as
                    // 1.5, ends the command below.
                    PromptDoubleOptions pDblOpts12 = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                    PromptDoubleResult pDblRes12 = acEd.GetDouble(pDblOpts12);

                    if (pDblRes12.Status == PromptStatus.OK)
                    {

                        acEd.WriteMessage("\n工具径補正は{0}", pDblRes12.Value);

                        frm5.testData10 = pDblRes12.Value.ToString();
                    }
                    else
                    {
                        acEd.WriteMessage(("\nステータス {0}"), new object[] { pDblRes12.Status });
                        return;
                    }
                    // This test checks only the prompt reply. The dialog value is later read with
                    // int.Parse, and only 0, 1 and 2 produce a compensation line in the summary
                    // and in the lead-in moves.
                    if (pDblRes12.Value != 0 && pDblRes12.Value != 1 && pDblRes12.Value != 2)
                    {
                        acEd.WriteMessage("\n入力値が範囲外です、中断します");
                        return;
                    }


                    // 指定したフォームを当該IJCADのフォームの中央に示す
                    if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(frm5) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Parsing happens only after Form5 returns OK; any other result skips to
                        // the closing U. A field edited into non-numeric text makes double.Parse
                        // throw a FormatException here, before either output file is opened.
                        double frm5feed = double.Parse(frm5.testData1);

                        double frm5rpm = double.Parse(frm5.testData2);

                        double frm5fp = double.Parse(frm5.testData3);

                        double frm5zohigh = double.Parse(frm5.testData4);
                        double frm5zbase = double.Parse(frm5.testData5);
                        double frm5rate = double.Parse(frm5.testData6);
                        // A zero or positive step would never lower the current depth, so the
                        // depth loop could not reach the end height. Such a step ends the command
                        // here.
                        if (frm5rate >= 0)
                        {
                            acEd.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します");
                            return;
                        }
                        double offsetPitch = double.Parse(frm5.testData9);
                        // The pitch is subtracted from offsetDist after each pass. Zero or a
                        // negative value would keep offsetDist from falling below zero, so the
                        // offset loop could not end.
                        if (offsetPitch <= 0)
                        {
                            acEd.WriteMessage("\nｵﾌｾｯﾄ間隔はプラスの値を入力してください、中断します");
                            return;
                        }
                        // These are the coordinate-system offsets from the origin. They appear in
                        // the G92 and G00 header lines and in the summary.
                        double frm5xbase2 = double.Parse(frm5.testData7);
                        double frm5ybase2 = double.Parse(frm5.testData8);

                        // rapidHeight2 is parsed from the rapid-height field (testData3), the same
                        // field as frm5fp.
                        double rapidHeight2 = double.Parse(frm5.testData3);

                        // testData10 was filled with ToString of a whole double, such as "1", so
                        // int.Parse accepts it. A dialog edit such as "1.0" makes int.Parse throw.
                        int frm5hou = int.Parse(frm5.testData10);

                        // The summary is written and closed before the NC file is opened.
                        // StreamWriter(path) replaces any existing file of that name.
                        StreamWriter swy = new StreamWriter(summaryFileName);
                        swy.WriteLine("NCﾃﾞｰﾀ名=" + pFileNameRes.StringResult);
                        swy.WriteLine("");
                        swy.WriteLine("工具送り速度=" + frm5feed.ToString());
                        swy.WriteLine("工具回転数=" + frm5rpm.ToString());
                        swy.WriteLine("早送り高さ=" + frm5fp.ToString());
                        swy.WriteLine("加工開始高さ=" + frm5zohigh.ToString());
                        swy.WriteLine("加工終了高さ=" + frm5zbase.ToString());
                        swy.WriteLine("加工ｽﾃｯﾌﾟ=" + frm5rate.ToString());
                        swy.WriteLine("");
                        swy.WriteLine("座標系設定 X=" + frm5xbase2.ToString("0.000"));
                        swy.WriteLine("座標系設定 Y=" + frm5ybase2.ToString("0.000"));
                        swy.WriteLine("ｵﾌｾｯﾄ間隔=" + offsetPitch.ToString("0.000"));
                        swy.WriteLine("");
                        // The three tests are exclusive, so at most one compensation line is
                        // written. A mode outside 0 to 2 writes none.
                        if (frm5hou == 0)
                        {
                            swy.WriteLine("工具径補正　G40");
                        }
                        if (frm5hou == 1)
                        {
                            swy.WriteLine("工具径補正　G41");
                        }
                        if (frm5hou == 2)
                        {
                            swy.WriteLine("工具径補正　G42");
                        }
                        swy.WriteLine("");
                        swy.Close();

                        // open the file for writing

                        StreamWriter sw = new StreamWriter(pFileNameRes.StringResult);
                        // The finally block disposes the NC writer on every exit from the try,
                        // including early returns. A return skips the M05, M09, M30 and % footer
                        // lines.
                        try
                        {
                            // polylinePick.GetEnt carries the entity pick result. Its status and
                            // the DXF name of its object decide whether processing starts.
                            classGetEnt polylinePick = new classGetEnt("\nポリラインを選択:");
                            if (polylinePick.GetEnt.Status != PromptStatus.OK)
                            {
                                acEd.WriteMessage("\nステータス {0}", polylinePick.GetEnt.Status);
                                return;
                            }

                            // Echoes the DXF name of the picked entity.
                            acEd.WriteMessage("\n図形は: {0}", polylinePick.GetEnt.ObjectId.ObjectClass.DxfName);

                            // Only a lightweight polyline is accepted for the first pick. Anything
                            // else ends the command before the header is written.
                            if ((polylinePick.GetEnt.ObjectId.ObjectClass.DxfName) != "LWPOLYLINE")
                            {
                                acEd.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                return;
                            }

                            // The loop condition re-reads the DXF name of each new pick. Picking a
                            // non-polyline, or ending the pick, ends the loop and the program footer
                            // is written.
                            for (; polylinePick.GetEnt.Status == PromptStatus.OK && polylinePick.GetEnt.ObjectId.ObjectClass.DxfName == "LWPOLYLINE"; polylinePick = new classGetEnt("\nポリラインを選択:"))
                            {
                                // Start a transaction
                                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                                {
                                    // acSSPrompt_1 is the pick for this iteration. Its ObjectId is
                                    // used later by MEASURE and by every OFFSET.
                                    PromptEntityResult acSSPrompt_1 = polylinePick.GetEnt;

                                    // The polyline is opened for read, upgraded only to set color
                                    // index 3, then downgraded again for the read-only vertex work
                                    // below.
                                    Polyline acPoly_1 = acTrans.GetObject(acSSPrompt_1.ObjectId, OpenMode.ForRead) as Polyline;

                                    acPoly_1.UpgradeOpen();

                                    //ポリラインのカラー
                                    acPoly_1.ColorIndex = 3;

                                    acPoly_1.DowngradeOpen();

                                    // 変数を初期化する
                                    j = 0;

                                    if (acPoly_1 != null)
                                    {
                                        // Builds one record per vertex into mr. Vertex i gives a
                                        // record from vertex i to vertex i+1, and the last
                                        // vertex's record ends at xbase/ybase.
                                        for (int i = 0; i < (acPoly_1.NumberOfVertices); i++)
                                        {
                                            // Runs only on the first iteration. It stores vertex 0
                                            // as xc/yc and its Z as labelZ for the A label, and
                                            // reads vertex 1 into xb/yb.
                                            if (j == 0)
                                            {
                                                //最初の座標を取得
                                                xc = acPoly_1.GetPoint3dAt(i).X;
                                                yc = acPoly_1.GetPoint3dAt(i).Y;

                                                //次の座標を取得
                                                xb = acPoly_1.GetPoint3dAt(i + 1).X;
                                                yb = acPoly_1.GetPoint3dAt(i + 1).Y;

                                                labelZ = acPoly_1.GetPoint3dAt(i).Z;

                                                j = 1;
                                            }

                                            SegmentType segType = acPoly_1.GetSegmentType(i);
                                            // The two branches differ only in where the current
                                            // vertex comes from. This branch uses xa/ya, left by
                                            // the previous step at vertex i; the else branch reads
                                            // vertex i directly and also stores xbase/ybase.
                                            if (arcCount != 0)
                                            {
                                                // The arc of segment i supplies the center, radius
                                                // and EndAngle stored in the record.
                                                CircularArc3d cirarc = acPoly_1.GetArcSegmentAt(i);
                                                Point2d center = new Point2d(cirarc.Center.X, cirarc.Center.Y);
                                                // vecfrm, from the center to the point Polar2Points
                                                // returns for angle 0.0 and distance 10.0, is the
                                                // reference vector that both vertex angles are
                                                // measured from.
                                                cpt = Polar2Points(center, 0.0, 10.0);

                                                Vector2d vecfrm = center.GetVectorTo(cpt);
                                                Vector2d vecnow = center.GetVectorTo(new Point2d(xa, ya));
                                                Vector2d ict = vecnow;
                                                // close
                                                if (i == (acPoly_1.NumberOfVertices - 1))
                                                {
                                                    // For the last vertex, the next point is xbase/ybase
                                                    // instead of vertex i+1, matching the end point
                                                    // stored in the record.
                                                    ict = center.GetVectorTo(new Point2d(xbase, ybase));
                                                }
                                                else
                                                {
                                                    ict = center.GetVectorTo(new Point2d(acPoly_1.GetPoint3dAt(i + 1).X, acPoly_1.GetPoint3dAt(i + 1).Y));
                                                }

                                                // Both angles are measured from vecfrm. angleNow is
                                                // stored in the record; angleNext is computed
                                                // alongside it.
                                                angleNow = vecfrm.GetAngleTo(vecnow);
                                                angleNext = vecfrm.GetAngleTo(ict);

                                                offsetX = (xa - cirarc.Center.X);
                                                offsetY = (ya - cirarc.Center.Y);

                                                // Points at or below the center are folded to
                                                // 2*3.14159 minus the angle, so they count past half
                                                // a turn. For example, 1.5708 becomes 6.28318 -
                                                // 1.5708 = 4.71238.
                                                if (offsetY <= 0)
                                                {
                                                    angleNow = (2 * 3.14159) - angleNow;
                                                    angleNext = (2 * 3.14159) - angleNext;
                                                }
                                                if (offsetY > 0)
                                                {
                                                    if (angleNow > 3.14159)
                                                    {
                                                        angleNow = (2 * 3.14159) - angleNow;
                                                        angleNext = (2 * 3.14159) - angleNext;
                                                    }
                                                }

                                                Point2d arcStart = Polar2Points(center, angleNow + cirarc.EndAngle, cirarc.Radius);  //startp

                                                // A segment whose arc reports radius 1 centered at
                                                // the origin is stored as a straight record. Its
                                                // center fields get 9999.999, which the depth loop
                                                // tests, and its last three fields are 0.001 for the
                                                // last vertex and 0.000 otherwise.
                                                if ((cirarc.Radius == 1) && (cirarc.Center.X == 0) && (cirarc.Center.Y == 0))
                                                {
                                                    if (i == (acPoly_1.NumberOfVertices - 1))
                                                    {
                                                        // The end point of the last vertex's record is
                                                        // xbase/ybase. Every other record ends at vertex
                                                        // i+1.
                                                        mr.Add(xbase.ToString("0.000"));
                                                        mr.Add(ybase.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        mr.Add(acPoly_1.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        mr.Add(acPoly_1.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }

                                                    // Fields three and four are always vertex i itself,
                                                    // the start of the segment.
                                                    mr.Add(acPoly_1.GetPoint3dAt(i).X.ToString("0.000"));
                                                    mr.Add(acPoly_1.GetPoint3dAt(i).Y.ToString("0.000"));

                                                    mr.Add("9999.999");
                                                    mr.Add("9999.999");

                                                    if (i == (acPoly_1.NumberOfVertices - 1))
                                                    {
                                                        mr.Add("0.001");
                                                        mr.Add("0.001");
                                                        mr.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        mr.Add("0.000");
                                                        mr.Add("0.000");
                                                        mr.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    // An arc record stores the same end and start
                                                    // points, followed by the real center, angleNow,
                                                    // radius and EndAngle. For vertex 2 of five, the
                                                    // record is vertex 3 X, Y, vertex 2 X, Y, then the
                                                    // arc data.
                                                    if (i == (acPoly_1.NumberOfVertices - 1))
                                                    {
                                                        mr.Add(xbase.ToString("0.000"));
                                                        mr.Add(ybase.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        mr.Add(acPoly_1.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        mr.Add(acPoly_1.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }

                                                    mr.Add(acPoly_1.GetPoint3dAt(i).X.ToString("0.000"));
                                                    mr.Add(acPoly_1.GetPoint3dAt(i).Y.ToString("0.000"));

                                                    mr.Add(cirarc.Center.X.ToString("0.000"));
                                                    mr.Add(cirarc.Center.Y.ToString("0.000"));

                                                    mr.Add(angleNow.ToString("0.000"));
                                                    mr.Add(cirarc.Radius.ToString("0.000"));
                                                    mr.Add(cirarc.EndAngle.ToString("0.000"));
                                                }
                                            }
                                            else
                                            {
                                                // Runs when arcCount is 0. It computes the same
                                                // record as the branch above, but reads vertex i
                                                // directly because xa/ya do not yet point at it.
                                                CircularArc3d cirarc = acPoly_1.GetArcSegmentAt(i);
                                                Point2d center = new Point2d(cirarc.Center.X, cirarc.Center.Y);
                                                cpt = Polar2Points(center, 0.0, 10.0);

                                                Vector2d vecfrm = center.GetVectorTo(cpt);
                                                Vector2d vecnow = center.GetVectorTo(new Point2d(acPoly_1.GetPoint3dAt(i).X, acPoly_1.GetPoint3dAt(i).Y));
                                                Vector2d ict = vecnow;
                                                // close
                                                if (i == (acPoly_1.NumberOfVertices - 1))
                                                {
                                                    ict = center.GetVectorTo(new Point2d(xbase, ybase));
                                                }
                                                else
                                                {
                                                    ict = center.GetVectorTo(new Point2d(acPoly_1.GetPoint3dAt(i + 1).X, acPoly_1.GetPoint3dAt(i + 1).Y));
                                                }

                                                angleNow = vecfrm.GetAngleTo(vecnow);
                                                angleNext = vecfrm.GetAngleTo(ict);

                                                // Offsets here are taken from vertex i itself. In
                                                // the other branch they are taken from xa/ya.
                                                offsetX = (acPoly_1.GetPoint3dAt(i).X - cirarc.Center.X);
                                                offsetY = (acPoly_1.GetPoint3dAt(i).Y - cirarc.Center.Y);

                                                if (offsetY <= 0)
                                                {
                                                    angleNow = (2 * 3.14159) - angleNow;
                                                    angleNext = (2 * 3.14159) - angleNext;
                                                }
                                                if (offsetY > 0)
                                                {
                                                    if (angleNow > 3.14159)
                                                    {
                                                        angleNow = (2 * 3.14159) - angleNow;
                                                        angleNext = (2 * 3.14159) - angleNext;
                                                    }
                                                }

                                                Point2d arcStart = Polar2Points(center, angleNow + cirarc.EndAngle, cirarc.Radius);  //startp

                                                if ((cirarc.Radius == 1) && (cirarc.Center.X == 0) && (cirarc.Center.Y == 0))
                                                {
                                                    if (i == (acPoly_1.NumberOfVertices - 1))
                                                    {
                                                        mr.Add(xbase.ToString("0.000"));
                                                        mr.Add(ybase.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        mr.Add(acPoly_1.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        mr.Add(acPoly_1.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }

                                                    mr.Add(acPoly_1.GetPoint3dAt(i).X.ToString("0.000"));
                                                    mr.Add(acPoly_1.GetPoint3dAt(i).Y.ToString("0.000"));

                                                    mr.Add("9999.999");
                                                    mr.Add("9999.999");

                                                    if (i == (acPoly_1.NumberOfVertices - 1))
                                                    {
                                                        mr.Add("0.001");
                                                        mr.Add("0.001");
                                                        mr.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        mr.Add("0.000");
                                                        mr.Add("0.000");
                                                        mr.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    if (i == (acPoly_1.NumberOfVertices - 1))
                                                    {
                                                        mr.Add(xbase.ToString("0.000"));
                                                        mr.Add(ybase.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        mr.Add(acPoly_1.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        mr.Add(acPoly_1.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }

                                                    mr.Add(acPoly_1.GetPoint3dAt(i).X.ToString("0.000"));
                                                    mr.Add(acPoly_1.GetPoint3dAt(i).Y.ToString("0.000"));

                                                    mr.Add(cirarc.Center.X.ToString("0.000"));
                                                    mr.Add(cirarc.Center.Y.ToString("0.000"));

                                                    mr.Add(angleNow.ToString("0.000"));
                                                    mr.Add(cirarc.Radius.ToString("0.000"));
                                                    mr.Add(cirarc.EndAngle.ToString("0.000"));
                                                }

                                                // The vertex handled here becomes xbase/ybase, the
                                                // closing end point for the last vertex's record.
                                                // arcCount then moves later vertices to the other
                                                // branch.
                                                xbase = acPoly_1.GetPoint3dAt(i).X;
                                                ybase = acPoly_1.GetPoint3dAt(i).Y;
                                                arcCount++;
                                            }

                                            // xa/ya become vertex i+1, which is the current vertex
                                            // of the next step. At the last vertex they stay on
                                            // that vertex.
                                            if (i == (acPoly_1.NumberOfVertices - 1))
                                            {
                                                //最後の座標を取得
                                                xa = acPoly_1.GetPoint3dAt(i).X;
                                                ya = acPoly_1.GetPoint3dAt(i).Y;
                                            }
                                            else
                                            {
                                                //次の座標を取得
                                                xa = acPoly_1.GetPoint3dAt(i + 1).X;
                                                ya = acPoly_1.GetPoint3dAt(i + 1).Y;
                                            }
                                        }

                                        a = 0;
                                        // Save the new object to the database
                                        acTrans.Commit();

                                        // The buffer switches to the top view and then draws TEXT
                                        // A at the first vertex (xc, yc, labelZ) with height 5. A
                                        // marks the end that direction 1 starts from.
                                        using (ResultBuffer rb = new ResultBuffer())
                                        {
                                            rb.Add(new TypedValue((int)LispDataType.Text, "_view"));
                                            rb.Add(new TypedValue((int)LispDataType.Text, "_top"));

                                            rb.Add(new TypedValue((int)LispDataType.Text, "text"));        //LISP command

                                            rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(xc, yc, labelZ))); //insertion point
                                            rb.Add(new TypedValue((int)LispDataType.Double, 5));       //font height
                                            rb.Add(new TypedValue((int)LispDataType.Double, 0)); //angle of rotation
                                            rb.Add(new TypedValue((int)LispDataType.Text, "A"));

                                            acedCmd(rb.ResbufObject);
                                        }
                                    }

                                    // トランザクションの開始
                                    using (Transaction acTrans2 = acCurDb2.TransactionManager.StartTransaction())
                                    {
                                        // Direction 1 starts the cut at the A end. Direction 2
                                        // starts at the opposite end.
                                        PromptDoubleOptions pDblOptsDir = new PromptDoubleOptions("\n加工方向は < A点ｽﾀｰﾄ--1 or Aの逆端点ｽﾀｰﾄ--2 >:");
                                        PromptDoubleResult pDblDir = acEd.GetDouble(pDblOptsDir);

                                        if (pDblDir.Status == PromptStatus.OK)
                                        {
                                            // 1 starts at A and 2 starts at the opposite end. The
                                            // double is truncated, so 1.9 becomes 1. Any value
                                            // other than 1 or 2 ends the command below.
                                            direction = (int)pDblDir.Value;

                                            acEd.WriteMessage("\n加工方向は {0} です", pDblDir.Value);

                                            // U is sent on any OK reply, before the range check
                                            // below.
                                            using (ResultBuffer rb22 = new ResultBuffer())
                                            {
                                                rb22.Add(new TypedValue((int)LispDataType.Text, "U"));

                                                acedCmd(rb22.ResbufObject);
                                            }
                                        }

                                        else
                                        {

                                            // A cancelled direction prompt ends the command. The
                                            // finally block still disposes the NC writer.
                                            acEd.WriteMessage(("\nステータス {0}"), new object[] { pDblDir.Status });
                                            return;
                                        }
                                        if (direction != 1 && direction != 2)
                                        {
                                            acEd.WriteMessage("\n入力値が範囲外です、中断します");
                                            return;
                                        }

                                        // S is the start point. Its nearest distance to the
                                        // polyline sets the first offset distance, it is the side
                                        // point for every OFFSET, and it is the first XY move of
                                        // each depth pass.
                                        PromptPointOptions pPtOptsStart = new PromptPointOptions(("\nスタートポイントは: "));

                                        PromptPointResult pPtResStart;
                                        pPtResStart = acEd.GetPoint(pPtOptsStart);

                                        if (pPtResStart.Status == PromptStatus.OK)
                                        {
                                            acEd.WriteMessage(("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}"), new object[] { pPtResStart.Value.X, pPtResStart.Value.Y, pPtResStart.Value.Z });
                                            // S is kept both as separate X and Y values for the
                                            // lead-in moves and as a Point3d for OFFSET.
                                            startPickX = pPtResStart.Value.X;
                                            startPickY = pPtResStart.Value.Y;
                                            ptStart = pPtResStart.Value;
                                        }
                                        else
                                        {
                                            acEd.WriteMessage(("\nステータス {0}"), new object[] { pPtResStart.Status });
                                            return;
                                        }
                                        // This places an "S" label at the start point and then
                                        // runs MEASURE with a spacing of 1 on the polyline. The
                                        // point entities it creates are used only to find the
                                        // nearest point to S. The POINT entities already in the
                                        // drawing are the user's and are kept out of the search
                                        // and the erase below.
                                        PromptSelectionResult userPointsRes = acEd.SelectAll(new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") }));
                                        // When no POINT entity exists, SelectAll does not return
                                        // OK and an empty list is used, so no point is skipped
                                        // later.
                                        List<ObjectId> userPoints = new List<ObjectId>(userPointsRes.Status == PromptStatus.OK ? userPointsRes.Value.GetObjectIds() : new ObjectId[0]);
                                        // MEASURE with a length of 1 places points along the
                                        // polyline at 1, 2, 3 and so on from its start. A polyline
                                        // 25.5 units long gets 25 points.
                                        using (ResultBuffer rb43 = new ResultBuffer())
                                        {
                                            rb43.Add(new TypedValue((int)LispDataType.Text, "text"));        //LISP command

                                            rb43.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(pPtResStart.Value.X, pPtResStart.Value.Y))); //insertion point
                                            rb43.Add(new TypedValue((int)LispDataType.Double, 5));       //font height
                                            rb43.Add(new TypedValue((int)LispDataType.Double, 0)); //angle of rotation
                                            rb43.Add(new TypedValue((int)LispDataType.Text, "S"));
                                            rb43.Add(new TypedValue((int)LispDataType.Text, "_measure"));
                                            rb43.Add(new TypedValue((int)LispDataType.ObjectId, acSSPrompt_1.ObjectId));
                                            rb43.Add(new TypedValue((int)LispDataType.Double, 1));
                                            acedCmd(rb43.ResbufObject);
                                        }

                                        // 描画ポイントの削除
                                        TypedValue[] acTypValAr = new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") };
                                        SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
                                        // All POINT entities in the drawing are gathered. The
                                        // user's own are skipped, and each MEASURE point is erased
                                        // after its stretch points are checked.
                                        PromptSelectionResult acSSPromptres = acEd.SelectAll(acSelFtr);

                                        // arcCount is cleared so the next vertex loop starts on
                                        // its xbase branch.
                                        arcCount = 0;
                                        if (acSSPromptres.Status == PromptStatus.OK)
                                        {
                                            ObjectIdCollection acObjIdColl = new ObjectIdCollection(acSSPromptres.Value.GetObjectIds());
                                            // This transaction is not committed, so the Erase
                                            // calls inside it are rolled back when it is disposed.
                                            // The second selection below finds the same points
                                            // again and erases them in a committed transaction.
                                            using (Transaction tr = acDoc.TransactionManager.StartTransaction())
                                            {
                                                // minDist starts at 10000, so a point farther than
                                                // 10000 from S never replaces it. When no POINT
                                                // entity is found at all, minDist keeps its earlier
                                                // value.
                                                minDist = 10000;
                                                foreach (ObjectId acObjId in acObjIdColl)
                                                {
                                                    if (userPoints.Contains(acObjId))
                                                        continue;
                                                    pointCount += 1;
                                                    using (var ent = tr.GetObject(acObjId, OpenMode.ForWrite) as Entity)
                                                    {

                                                        var gripPoints = new Point3dCollection();
                                                        // Distances are measured in XY only, with both Z
                                                        // values set to 0. For example, S at (0,0) and
                                                        // points at (3,4) and (6,8) give 5 and 10, so
                                                        // minDist becomes 5.
                                                        ent.GetStretchPoints(gripPoints);
                                                        foreach (Point3d gp in gripPoints)
                                                        {
                                                            dist = new Point3d(pPtResStart.Value.X, pPtResStart.Value.Y, 0).DistanceTo(new Point3d(gp.X, gp.Y, 0));
                                                            // The test uses <=, so of two points at equal
                                                            // distance the one visited later is kept in cpt.
                                                            if (dist <= minDist)
                                                            {
                                                                minDist = dist;
                                                                cpt = new Point2d(gp.X, gp.Y);
                                                            }
                                                        }
                                                    }

                                                    var ent20 = tr.GetObject(acObjId, OpenMode.ForWrite);
                                                    ent20.Erase();
                                                }
                                            }
                                        }

                                        TypedValue[] acTypValAr43 = new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") };
                                        SelectionFilter acSelFtr22 = new SelectionFilter(acTypValAr43);
                                        // The POINT entities are selected again, because the
                                        // erases from the first transaction were not kept.
                                        PromptSelectionResult acSSPromptres22 = acEd.SelectAll(acSelFtr22);

                                        if (acSSPromptres22.Status == PromptStatus.OK)
                                        {
                                            ObjectIdCollection acObjIdColl = new ObjectIdCollection(acSSPromptres22.Value.GetObjectIds());
                                            using (Transaction tr = acDoc.TransactionManager.StartTransaction())
                                            {
                                                foreach (ObjectId acObjId in acObjIdColl)
                                                {
                                                    // The user's own points are skipped again. Only
                                                    // points added since the snapshot, such as the
                                                    // MEASURE points, are erased.
                                                    if (userPoints.Contains(acObjId))
                                                        continue;
                                                    using (var ent = tr.GetObject(acObjId, OpenMode.ForWrite) as Entity)
                                                    {
                                                        var gripPoints = new Point3dCollection();
                                                        ent.GetStretchPoints(gripPoints);

                                                        var ent20 = tr.GetObject(acObjId, OpenMode.ForWrite);
                                                        ent20.Erase();
                                                    }
                                                }
                                                // Committing this transaction makes the erasures of
                                                // the MEASURE points permanent.
                                                tr.Commit();
                                            }
                                        }

                                        // トランザクションをコミットする
                                        acTrans2.Commit();

                                        // xc/yc now hold S. The direction 1 lead-in record of the
                                        // first offset pass starts here.
                                        xc = pPtResStart.Value.X;
                                        yc = pPtResStart.Value.Y;

                                    }

                                    // Offsetting starts at minDist and moves toward the picked
                                    // outline by offsetPitch each pass. When offsetDist first reaches 0 or
                                    // below it becomes 0.0001 for one final near-zero pass. For
                                    // example, minDist 10 and pitch 4 give 10, 6, 2, 0.0001, and
                                    // then the loop ends.
                                    for (offsetDist = minDist; offsetDist >= 0.0; )
                                    {
                                        // The OFFSET buffer holds the distance, the picked
                                        // polyline's id, the S side point, and an empty string
                                        // that ends the command after one copy. Every pass offsets
                                        // the original polyline, so copy k lies minDist - k*pitch
                                        // from it.
                                        using (ResultBuffer rbOFS = new ResultBuffer())
                                        {
                                            rbOFS.Add(new TypedValue((int)LispDataType.Text, "_offset"));     //LISP command
                                            rbOFS.Add(new TypedValue((int)LispDataType.Double, offsetDist));      //offset distance

                                            rbOFS.Add(new TypedValue((int)LispDataType.ObjectId, acSSPrompt_1.ObjectId));   //object ID

                                            rbOFS.Add(new TypedValue((int)LispDataType.Point3d, ptStart));           //side point

                                            rbOFS.Add(new TypedValue((int)LispDataType.Text, ""));

                                            acedCmd(rbOFS.ResbufObject);
                                        }

                                        // トランザクションの開始
                                        using (Transaction acTrans2 = acCurDb2.TransactionManager.StartTransaction())
                                        {
                                            // zohigh is reset to the start height here and again
                                            // before the depth loop.
                                            zohigh = frm5zohigh;

                                            // The header is written once per NC file. For example,
                                            // offsets 30, 20 and rapid height 50 give
                                            // G92X30.000Y20.000Z50.000 and then the S, M03, M08, F
                                            // and G00 lines.
                                            if (headerDone == 0)
                                            {
                                                sw.WriteLine("%");
                                                sw.WriteLine("G90");

                                                sw.WriteLine("G92X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", frm5xbase2, frm5ybase2, frm5fp);

                                                sw.WriteLine("S{0:0}", frm5rpm);
                                                sw.WriteLine("M03");
                                                sw.WriteLine("M08");

                                                sw.WriteLine("F{0:0}", frm5feed);

                                                sw.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", frm5xbase2, frm5ybase2, frm5fp);

                                                headerDone = 1;
                                            }

                                            // mr is emptied at the start of every offset pass, so
                                            // it holds only the records of the current pass.
                                            mr.Clear();

                                            Document acDoc2 = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                                            Editor acEd2 = acDoc2.Editor;
                                            // SelectLast is taken to be the copy OFFSET just made.
                                            // Value[0] is read before the status test below, so
                                            // the selection must not be empty at this point.
                                            PromptSelectionResult offsetCurveRes = acEd2.SelectLast();

                                            // A last entity that is not a lightweight polyline
                                            // ends the command. The finally block disposes the NC
                                            // writer and no footer is written.
                                            switch (offsetCurveRes.Value[0].ObjectId.ObjectClass.DxfName)
                                            {
                                                case "LWPOLYLINE":

                                                    break;
                                                default:
                                                    acEd.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                                    return;
                                            }

                                            j = 0;
                                            arcCount = 0;

                                            // acPoly2 is the offset copy. It is recolored to index
                                            // 3 like the picked polyline.
                                            acPoly2 = acTrans2.GetObject(offsetCurveRes.Value[0].ObjectId, OpenMode.ForRead) as Polyline;

                                            j = 0;
                                            arcCount = 0;

                                            acPoly2.UpgradeOpen();

                                            //ポリラインのカラーを変更
                                            acPoly2.ColorIndex = 3;

                                            acPoly2.DowngradeOpen();

                                            if (offsetCurveRes.Status == PromptStatus.OK)
                                            {
                                                // For direction 1, the lead-in record runs from
                                                // xc/yc to vertex 0 of the copy and carries the
                                                // straight markers with 0.000 in the last three
                                                // fields.
                                                if (direction == 1)
                                                {
                                                    mr2.Add(acPoly2.GetPoint3dAt(0).X.ToString("0.000"));
                                                    mr2.Add(acPoly2.GetPoint3dAt(0).Y.ToString("0.000"));

                                                    mr2.Add(xc.ToString("0.000"));
                                                    mr2.Add(yc.ToString("0.000"));

                                                    mr2.Add("9999.999");
                                                    mr2.Add("9999.999");
                                                    mr2.Add("0.000");
                                                    mr2.Add("0.000");
                                                    mr2.Add("0.000");
                                                }
                                                else
                                                {
                                                    // For direction 2, the same nine values are stored
                                                    // in reverse field order, which is the layout
                                                    // mr2.Reverse produces.
                                                    mr2.Add("0.000");
                                                    mr2.Add("0.000");
                                                    mr2.Add("0.000");

                                                    mr2.Add("9999.999");
                                                    mr2.Add("9999.999");

                                                    mr2.Add(acPoly2.GetPoint3dAt(0).Y.ToString("0.000"));
                                                    mr2.Add(acPoly2.GetPoint3dAt(0).X.ToString("0.000"));
                                                    mr2.Add(yc.ToString("0.000"));
                                                    mr2.Add(xc.ToString("0.000"));
                                                }

                                                // The lead-in record is moved into mr, and mr2 is
                                                // emptied before the copy's vertex records are
                                                // collected. The depth loop therefore reads only the
                                                // copy's vertex records.
                                                mr.AddRange(mr2);
                                                mr2.Clear();

                                                // Builds the copy's records into mr2 by the same
                                                // rules as the picked-polyline loop above, with
                                                // xbase/ybase closing the last record.
                                                for (int j0 = 0; j0 <= (acPoly2.NumberOfVertices - 1); j0++)
                                                {
                                                    SegmentType segType2 = acPoly2.GetSegmentType(j0);
                                                    if (arcCount != 0)
                                                    {
                                                        CircularArc3d cirarc2 = acPoly2.GetArcSegmentAt(j0);
                                                        Point2d center2 = new Point2d(cirarc2.Center.X, cirarc2.Center.Y);
                                                        cpt = Polar2Points(center2, 0.0, 10.0);

                                                        Vector2d vecfrm2 = center2.GetVectorTo(cpt);
                                                        Vector2d vecnow2 = center2.GetVectorTo(new Point2d(xa, ya));

                                                        Vector2d ict2 = vecnow2;
                                                        if (j0 == (acPoly2.NumberOfVertices - 1))
                                                            ict2 = center2.GetVectorTo(new Point2d(xbase, ybase));
                                                        else
                                                            ict2 = center2.GetVectorTo(new Point2d(acPoly2.GetPoint3dAt(j0 + 1).X, acPoly2.GetPoint3dAt(j0 + 1).Y));

                                                        angleNow = vecfrm2.GetAngleTo(vecnow2);
                                                        angleNext = vecfrm2.GetAngleTo(ict2);

                                                        offsetX = (xa - cirarc2.Center.X);
                                                        offsetY = (ya - cirarc2.Center.Y);

                                                        if (offsetY <= 0)
                                                        {
                                                            angleNow = (2 * 3.14159) - angleNow;
                                                            angleNext = (2 * 3.14159) - angleNext;
                                                        }
                                                        if (offsetY > 0)
                                                        {
                                                            if (angleNow > 3.14159)
                                                            {
                                                                angleNow = (2 * 3.14159) - angleNow;
                                                                angleNext = (2 * 3.14159) - angleNext;
                                                            }
                                                        }

                                                        Point2d arcStart2 = Polar2Points(center2, angleNow + cirarc2.EndAngle, cirarc2.Radius);  //startp

                                                        if ((cirarc2.Radius == 1) && (cirarc2.Center.X == 0) && (cirarc2.Center.Y == 0))
                                                        {
                                                            if (j0 == (acPoly2.NumberOfVertices - 1))
                                                            {
                                                                mr2.Add(xbase.ToString("0.000"));
                                                                mr2.Add(ybase.ToString("0.000"));
                                                            }
                                                            else
                                                            {
                                                                mr2.Add(acPoly2.GetPoint3dAt(j0 + 1).X.ToString("0.000"));
                                                                mr2.Add(acPoly2.GetPoint3dAt(j0 + 1).Y.ToString("0.000"));
                                                            }

                                                            mr2.Add(acPoly2.GetPoint3dAt(j0).X.ToString("0.000"));
                                                            mr2.Add(acPoly2.GetPoint3dAt(j0).Y.ToString("0.000"));

                                                            mr2.Add("9999.999");
                                                            mr2.Add("9999.999");

                                                            if (j0 == (acPoly2.NumberOfVertices - 1))
                                                            {
                                                                mr2.Add("0.001");
                                                                mr2.Add("0.001");
                                                                mr2.Add("0.001");
                                                            }
                                                            else
                                                            {
                                                                mr2.Add("0.000");
                                                                mr2.Add("0.000");
                                                                mr2.Add("0.000");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (j0 == (acPoly2.NumberOfVertices - 1))
                                                            {
                                                                mr2.Add(xbase.ToString("0.000"));
                                                                mr2.Add(ybase.ToString("0.000"));
                                                            }
                                                            else
                                                            {
                                                                mr2.Add(acPoly2.GetPoint3dAt(j0 + 1).X.ToString("0.000"));
                                                                mr2.Add(acPoly2.GetPoint3dAt(j0 + 1).Y.ToString("0.000"));
                                                            }

                                                            mr2.Add(acPoly2.GetPoint3dAt(j0).X.ToString("0.000"));
                                                            mr2.Add(acPoly2.GetPoint3dAt(j0).Y.ToString("0.000"));

                                                            mr2.Add(cirarc2.Center.X.ToString("0.000"));
                                                            mr2.Add(cirarc2.Center.Y.ToString("0.000"));

                                                            mr2.Add(angleNow.ToString("0.000"));
                                                            mr2.Add(cirarc2.Radius.ToString("0.000"));
                                                            mr2.Add(cirarc2.EndAngle.ToString("0.000"));
                                                        }

                                                        // xc/yc follow the vertex just handled. After the
                                                        // loop they hold the copy's last vertex, where the
                                                        // next pass's lead-in record starts.
                                                        xc = acPoly2.GetPoint3dAt(j0).X;
                                                        yc = acPoly2.GetPoint3dAt(j0).Y;
                                                    }
                                                    else
                                                    {
                                                        CircularArc3d cirarc2 = acPoly2.GetArcSegmentAt(j0);
                                                        Point2d center2 = new Point2d(cirarc2.Center.X, cirarc2.Center.Y);
                                                        cpt = Polar2Points(center2, 0.0, 10.0);

                                                        Vector2d vecfrm2 = center2.GetVectorTo(cpt);
                                                        Vector2d vecnow2 = center2.GetVectorTo(new Point2d(acPoly2.GetPoint3dAt(j0).X, acPoly2.GetPoint3dAt(j0).Y));

                                                        Vector2d ict2 = vecnow2;
                                                        if (j0 == (acPoly2.NumberOfVertices - 1))
                                                            ict2 = center2.GetVectorTo(new Point2d(xbase, ybase));
                                                        else
                                                            ict2 = center2.GetVectorTo(new Point2d(acPoly2.GetPoint3dAt(j0 + 1).X, acPoly2.GetPoint3dAt(j0 + 1).Y));

                                                        angleNow = vecfrm2.GetAngleTo(vecnow2);
                                                        angleNext = vecfrm2.GetAngleTo(ict2);

                                                        offsetX = (acPoly2.GetPoint3dAt(j0).X - cirarc2.Center.X);
                                                        offsetY = (acPoly2.GetPoint3dAt(j0).Y - cirarc2.Center.Y);

                                                        if (offsetY <= 0)
                                                        {
                                                            angleNow = (2 * 3.14159) - angleNow;
                                                            angleNext = (2 * 3.14159) - angleNext;
                                                        }
                                                        if (offsetY > 0)
                                                        {
                                                            if (angleNow > 3.14159)
                                                            {
                                                                angleNow = (2 * 3.14159) - angleNow;
                                                                angleNext = (2 * 3.14159) - angleNext;
                                                            }
                                                        }

                                                        Point2d arcStart2 = Polar2Points(center2, angleNow + cirarc2.EndAngle, cirarc2.Radius);  //startp

                                                        if ((cirarc2.Radius == 1) && (cirarc2.Center.X == 0) && (cirarc2.Center.Y == 0))
                                                        {
                                                            if (j0 == (acPoly2.NumberOfVertices - 1))
                                                            {
                                                                mr2.Add(xbase.ToString("0.000"));
                                                                mr2.Add(ybase.ToString("0.000"));
                                                            }
                                                            else
                                                            {
                                                                mr2.Add(acPoly2.GetPoint3dAt(j0 + 1).X.ToString("0.000"));
                                                                mr2.Add(acPoly2.GetPoint3dAt(j0 + 1).Y.ToString("0.000"));
                                                            }

                                                            mr2.Add(acPoly2.GetPoint3dAt(j0).X.ToString("0.000"));
                                                            mr2.Add(acPoly2.GetPoint3dAt(j0).Y.ToString("0.000"));

                                                            mr2.Add("9999.999");
                                                            mr2.Add("9999.999");

                                                            if (j0 == (acPoly2.NumberOfVertices - 1))
                                                            {
                                                                mr2.Add("0.001");
                                                                mr2.Add("0.001");
                                                                mr2.Add("0.001");
                                                            }
                                                            else
                                                            {
                                                                mr2.Add("0.000");
                                                                mr2.Add("0.000");
                                                                mr2.Add("0.000");
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (j0 == (acPoly2.NumberOfVertices - 1))
                                                            {
                                                                mr2.Add(xbase.ToString("0.000"));
                                                                mr2.Add(ybase.ToString("0.000"));
                                                            }
                                                            else
                                                            {
                                                                mr2.Add(acPoly2.GetPoint3dAt(j0 + 1).X.ToString("0.000"));
                                                                mr2.Add(acPoly2.GetPoint3dAt(j0 + 1).Y.ToString("0.000"));
                                                            }

                                                            mr2.Add(acPoly2.GetPoint3dAt(j0).X.ToString("0.000"));
                                                            mr2.Add(acPoly2.GetPoint3dAt(j0).Y.ToString("0.000"));

                                                            mr2.Add(cirarc2.Center.X.ToString("0.000"));
                                                            mr2.Add(cirarc2.Center.Y.ToString("0.000"));

                                                            mr2.Add(angleNow.ToString("0.000"));
                                                            mr2.Add(cirarc2.Radius.ToString("0.000"));
                                                            mr2.Add(cirarc2.EndAngle.ToString("0.000"));
                                                        }

                                                        // The vertex handled on this branch becomes
                                                        // xbase/ybase for the copy's closing record.
                                                        xbase = acPoly2.GetPoint3dAt(j0).X;
                                                        ybase = acPoly2.GetPoint3dAt(j0).Y;
                                                        arcCount++;
                                                    }

                                                    // As in the first loop, xa/ya become the next
                                                    // vertex, or stay on the last vertex at the end.
                                                    if (j0 == (acPoly2.NumberOfVertices - 1))
                                                    {
                                                        xa = acPoly2.GetPoint3dAt(j0).X;
                                                        ya = acPoly2.GetPoint3dAt(j0).Y;
                                                    }
                                                    else
                                                    {
                                                        xa = acPoly2.GetPoint3dAt(j0 + 1).X;
                                                        ya = acPoly2.GetPoint3dAt(j0 + 1).Y;
                                                    }

                                                    xc = acPoly2.GetPoint3dAt(j0).X;
                                                    yc = acPoly2.GetPoint3dAt(j0).Y;
                                                }

                                                a = 0;
                                            }

                                            // Direction 2 reverses the whole string list. Each
                                            // record's fields then arrive in reverse order, which
                                            // is why the parse below maps indices differently when
                                            // direction is not 1.
                                            if (direction == 2)
                                            { mr2.Reverse(); }

                                            // These values are reset once per offset pass, before
                                            // the depth loop starts.
                                            a = 0;
                                            c = 2;
                                            xa = 999;
                                            ya = 999;
                                            firstRecord = 0;
                                            compFlag = 0;
                                            zohigh = frm5zohigh;
                                            clampDone = 0;
                                            // Each depth writes the whole mr2 path once. The depth
                                            // loop runs while zohigh is at or above the end
                                            // height.
                                            while (zohigh >= frm5zbase)
                                            {

                                                if (c == 2)
                                                {
                                                    a = 0;
                                                }
                                                if ((c == 1) && (a == 1))
                                                {
                                                    a = 2;
                                                }
                                                if ((c == 1) && (a == 3))
                                                {
                                                    a = 2;
                                                }
                                                // firstRecord is cleared for each depth, so the
                                                // lead-in moves are written once per depth pass.
                                                firstRecord = 0;

                                                foreach (string str in mr2)
                                                {
                                                    // Direction 1 maps the fields in record order.
                                                    // Direction 2 maps them backward, so a reversed
                                                    // record fills the same variables. For example,
                                                    // 40,10,30,10,9999.999,9999.999,0,0,0 reversed still
                                                    // gives endX 40, endY 10, startX 30, startY 10.
                                                    if (fieldIndex == 0)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            endX = double.Parse(str);
                                                        }
                                                        else
                                                        {
                                                            arcEndAngle = double.Parse(str);
                                                        }
                                                        fieldIndex = 1;
                                                    }
                                                    else if (fieldIndex == 1)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            endY = double.Parse(str);
                                                        }
                                                        else
                                                        {
                                                            arcRadius = double.Parse(str);
                                                        }
                                                        fieldIndex = 2;
                                                    }
                                                    else if (fieldIndex == 2)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            startX = double.Parse(str);
                                                        }
                                                        else
                                                        {
                                                            arcAngle = double.Parse(str);
                                                        }
                                                        fieldIndex = 3;
                                                    }
                                                    else if (fieldIndex == 3)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            startY = double.Parse(str);
                                                        }
                                                        else
                                                        {
                                                            centerY = double.Parse(str);
                                                        }
                                                        fieldIndex = 4;
                                                    }
                                                    else if (fieldIndex == 4)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            centerX = double.Parse(str);
                                                        }
                                                        else
                                                        {
                                                            centerX = double.Parse(str);
                                                        }
                                                        fieldIndex = 5;
                                                    }
                                                    else if (fieldIndex == 5)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            centerY = double.Parse(str);
                                                        }
                                                        else
                                                        {
                                                            startY = double.Parse(str);
                                                        }
                                                        fieldIndex = 6;
                                                    }
                                                    else if (fieldIndex == 6)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            arcAngle = double.Parse(str);
                                                        }
                                                        else
                                                        {
                                                            startX = double.Parse(str);
                                                        }
                                                        fieldIndex = 7;
                                                    }
                                                    else if (fieldIndex == 7)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            arcRadius = double.Parse(str);
                                                        }
                                                        else
                                                        {
                                                            endY = double.Parse(str);
                                                        }
                                                        fieldIndex = 8;
                                                    }
                                                    else if (fieldIndex == 8)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            arcEndAngle = double.Parse(str);
                                                        }
                                                        else
                                                        {
                                                            endX = double.Parse(str);
                                                        }
                                                        fieldIndex = 0;

                                                        // Before the first record of each depth, the tool
                                                        // moves over S, drops to 5 above the start height,
                                                        // and feeds down to the current depth. With
                                                        // direction 1 it also moves to the first start point
                                                        // with compensation applied, and compFlag = 1 records that.
                                                        if (firstRecord == 0)
                                                        {
                                                            acEd.WriteMessage("\nNCデータ作成中です。お待ちください。");
                                                            // The lead-in XY is S relative to the origin. For
                                                            // example, S (120,60) with origin (100,50) gives
                                                            // X20.000Y10.000.
                                                            if (direction == 1)
                                                            {
                                                                sw.WriteLine("X{0:0.000}Y{1:0.000}", (startPickX - pt_s.X), (startPickY - pt_s.Y));

                                                                if (frm5hou == 0)
                                                                {
                                                                    // With start height 0 the tool goes to Z5.000, feeds
                                                                    // to the current depth with G01, and then makes the
                                                                    // compensated move to the first record's start
                                                                    // point.
                                                                    sw.WriteLine("Z{0:0.000}", frm5zohigh + 5);
                                                                    sw.WriteLine("G01Z{0:0.000}", (zohigh));
                                                                    sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (startX - pt_s.X), (startY - pt_s.Y));
                                                                    compFlag = 1;
                                                                }
                                                                if (frm5hou == 1)
                                                                {
                                                                    sw.WriteLine("Z{0:0.000}", frm5zohigh + 5);
                                                                    sw.WriteLine("G01Z{0:0.000}", (zohigh));
                                                                    // G41 and G42 moves carry D1 after the coordinates.
                                                                    // G40 moves do not.
                                                                    sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (startX - pt_s.X), (startY - pt_s.Y));
                                                                    compFlag = 1;
                                                                }
                                                                if (frm5hou == 2)
                                                                {
                                                                    sw.WriteLine("Z{0:0.000}", frm5zohigh + 5);
                                                                    sw.WriteLine("G01Z{0:0.000}", (zohigh));
                                                                    sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (startX - pt_s.X), (startY - pt_s.Y));
                                                                    compFlag = 1;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Direction 2 writes no compensated XY move here.
                                                                // compFlag stays 0, so the first segment move below
                                                                // carries the compensation code.
                                                                sw.WriteLine("X{0:0.000}Y{1:0.000}", (startPickX - pt_s.X), (startPickY - pt_s.Y));
                                                                if (frm5hou == 0)
                                                                {
                                                                    sw.WriteLine("Z{0:0.000}", frm5zohigh + 5);
                                                                    sw.WriteLine("G01Z{0:0.000}", (zohigh));
                                                                }
                                                                if (frm5hou == 1)
                                                                {
                                                                    sw.WriteLine("Z{0:0.000}", frm5zohigh + 5);
                                                                    sw.WriteLine("G01Z{0:0.000}", (zohigh));
                                                                }
                                                                if (frm5hou == 2)
                                                                {
                                                                    sw.WriteLine("Z{0:0.000}", frm5zohigh + 5);
                                                                    sw.WriteLine("G01Z{0:0.000}", (zohigh));
                                                                }
                                                                compFlag = 0;

                                                            }
                                                            a = 1;
                                                        }

                                                        firstRecord = 1;

                                                        if ((c == 1) && (a == 2) && (compFlag == 0))
                                                        {
                                                            a = 3;
                                                        }

                                                        // Direction 2 swaps start and end after parsing,
                                                        // using xa/ya as temporary storage. The example
                                                        // record becomes start (40,10) and end (30,10), so
                                                        // the segment runs backward.
                                                        if (direction == 2)
                                                        {
                                                            xa = startX;
                                                            ya = startY;
                                                            startX = endX;
                                                            startY = endY;
                                                            endX = xa;
                                                            endY = ya;
                                                        }
                                                        else
                                                        {
                                                            // For direction 1, xa/ya simply follow the end
                                                            // point.
                                                            xa = endX;
                                                            ya = endY;
                                                        }

                                                        //直線
                                                        if ((centerX == 9999.999) && (centerY == 9999.999))
                                                        {
                                                            // The 0.001 markers identify the record for the last
                                                            // vertex, the one that ends at xbase/ybase.
                                                            if ((arcAngle == 0.001) && (arcRadius == 0.001) && (arcEndAngle == 0.001))
                                                            {
                                                                // With direction 1 and c at 2, no move is written
                                                                // for this record. The path ends at the copy's last
                                                                // vertex and does not return to the first vertex.
                                                                if (direction == 1)
                                                                {
                                                                    if ((endX == 0) && (endY == 0))
                                                                    {
                                                                    }
                                                                    else
                                                                    {
                                                                        if (c == 1)
                                                                        {
                                                                            if (compFlag == 1)
                                                                            {
                                                                                sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (endX - pt_s.X), (endY - pt_s.Y));
                                                                            }
                                                                            else
                                                                            {
                                                                                if (frm5hou == 0)
                                                                                {
                                                                                    sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (endX - pt_s.X), (endY - pt_s.Y));
                                                                                }
                                                                                if (frm5hou == 1)
                                                                                {
                                                                                    sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (endX - pt_s.X), (endY - pt_s.Y));
                                                                                }
                                                                                if (frm5hou == 2)
                                                                                {
                                                                                    sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (endX - pt_s.X), (endY - pt_s.Y));
                                                                                }

                                                                                compFlag = 1;
                                                                            }
                                                                        }
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    // An end point of exactly (0,0) takes this branch
                                                                    // whatever c holds.
                                                                    if ((endX == 0) && (endY == 0))
                                                                    {
                                                                        if (compFlag == 1)
                                                                        {
                                                                            sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (endX - pt_s.X), (endY - pt_s.Y));
                                                                        }
                                                                        else
                                                                        {
                                                                            if (frm5hou == 0)
                                                                            {
                                                                                sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (endX - pt_s.X), (endY - pt_s.Y));
                                                                            }
                                                                            if (frm5hou == 1)
                                                                            {
                                                                                sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (endX - pt_s.X), (endY - pt_s.Y));
                                                                            }
                                                                            if (frm5hou == 2)
                                                                            {
                                                                                sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (endX - pt_s.X), (endY - pt_s.Y));
                                                                            }
                                                                            compFlag = 1;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        // With direction 2, this record comes first after
                                                                        // the reversal and, after the swap, runs from the
                                                                        // first vertex to the last. With compFlag 0 it
                                                                        // becomes the compensated move from above S to the
                                                                        // last vertex, where the backward path starts.
                                                                        if (c == 2)
                                                                        {
                                                                            if (compFlag == 1)
                                                                            {
                                                                                sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (endX - pt_s.X), (endY - pt_s.Y));
                                                                            }
                                                                            else
                                                                            {
                                                                                if (frm5hou == 0)
                                                                                {
                                                                                    sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (endX - pt_s.X), (endY - pt_s.Y));
                                                                                }
                                                                                if (frm5hou == 1)
                                                                                {
                                                                                    sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (endX - pt_s.X), (endY - pt_s.Y));
                                                                                }
                                                                                if (frm5hou == 2)
                                                                                {
                                                                                    sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (endX - pt_s.X), (endY - pt_s.Y));
                                                                                }
                                                                                compFlag = 1;
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            if (compFlag == 1)
                                                                            {
                                                                                sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (startX - pt_s.X), (startY - pt_s.Y));
                                                                            }
                                                                            else
                                                                            {
                                                                                if (frm5hou == 0)
                                                                                {
                                                                                    sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (startX - pt_s.X), (startY - pt_s.Y));
                                                                                }
                                                                                if (frm5hou == 1)
                                                                                {
                                                                                    sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (startX - pt_s.X), (startY - pt_s.Y));
                                                                                }
                                                                                if (frm5hou == 2)
                                                                                {
                                                                                    sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (startX - pt_s.X), (startY - pt_s.Y));
                                                                                }
                                                                                compFlag = 1;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // A straight record without the closing markers
                                                                // always writes plain G01 to its end point, relative
                                                                // to the origin.
                                                                sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (endX - pt_s.X), (endY - pt_s.Y));
                                                            }
                                                            xa = endX;
                                                            ya = endY;
                                                        }
                                                        else
                                                        {
                                                            // arcPt1 and arcPt2 are Polar2Points results around
                                                            // the record's center at angle plus and minus end
                                                            // angle, at the record's radius. They decide between
                                                            // G03 and G02.
                                                            Point2d arcPt1 = Polar2Points(new Point2d(centerX, centerY), arcAngle + arcEndAngle, arcRadius);

                                                            Point2d arcPt2 = Polar2Points(new Point2d(centerX, centerY), arcAngle - arcEndAngle, arcRadius);

                                                            if (direction == 1)
                                                            {
                                                                // If the end point lies within 0.1 of arcPt1 in both
                                                                // X and Y, the arc is written as G03; otherwise it
                                                                // is written as G02.
                                                                if ((endX > arcPt1.X - 0.1) && (endX < arcPt1.X + 0.1) && (endY > arcPt1.Y - 0.1) && (endY < arcPt1.Y + 0.1))
                                                                {
                                                                    sw.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (endX - pt_s.X), (endY - pt_s.Y), (centerX - startX), (centerY - startY));

                                                                    xa = endX;
                                                                    ya = endY;
                                                                }
                                                                else
                                                                {
                                                                    sw.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (endX - pt_s.X), (endY - pt_s.Y), (centerX - startX), (centerY - startY));

                                                                    xa = endX;
                                                                    ya = endY;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Direction 2 tests the start point, which after the
                                                                // swap is the record's original end, against arcPt2.
                                                                if ((startX > arcPt2.X - 0.1) && (startX < arcPt2.X + 0.1) && (startY > arcPt2.Y - 0.1) && (startY < arcPt2.Y + 0.1))
                                                                {
                                                                    sw.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (endX - pt_s.X), (endY - pt_s.Y), (centerX - startX), (centerY - startY));

                                                                    xa = endX;
                                                                    ya = endY;
                                                                }
                                                                else
                                                                {
                                                                    sw.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (endX - pt_s.X), (endY - pt_s.Y), (centerX - startX), (centerY - startY));

                                                                    xa = endX;
                                                                    ya = endY;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // If a step would pass the end height while the last
                                                // pass was still above it, Z is clamped to the end
                                                // height once, so the final pass cuts exactly at that
                                                // height. clampDone stops this from repeating, so the
                                                // next step leaves the loop.
                                                zohigh = zohigh + frm5rate;

                                                // For example, with start 0, end -2.5 and step -1,
                                                // the depths are 0, -1 and -2. The step to -3 is
                                                // clamped to -2.5 for one more pass, and the next
                                                // step to -3.5 ends the loop.
                                                if ((frm5zbase > zohigh) && (clampDone == 0) && (zohigh - frm5rate > frm5zbase))
                                                {
                                                    zohigh = frm5zbase;
                                                    clampDone = 1;
                                                }
                                                // After each depth pass, G40 cancels compensation
                                                // and G00 lifts to the rapid height. The next depth
                                                // starts again with the lead-in moves.
                                                sw.WriteLine("G40");
                                                sw.WriteLine("G00Z{0, 0:F3}", frm5fp);

                                            }
                                            // mr2 is emptied after all depths, so the next offset
                                            // pass collects only its own copy's records.
                                            mr2.Clear();
                                        }

                                        offsetDist = offsetDist - offsetPitch;
                                        // For example, with minDist 8 and pitch 4, offsetDist is
                                        // 8, 4, then 0, which becomes 0.0001. The next value,
                                        // -3.9999, ends the loop.
                                        if ((offsetDist <= 0))
                                        {
                                            if (zeroPass == 0)
                                            {
                                                offsetDist = 0.0001;
                                                zeroPass = 1;
                                            }
                                        }
                                    }
                                }

                                // zeroPass is cleared so the next picked polyline also gets its
                                // near-zero pass.
                                zeroPass = 0;
                            }

                            // The footer is reached when the next pick is cancelled or is not a
                            // lightweight polyline.
                            sw.WriteLine("M05");
                            sw.WriteLine("M09");
                            sw.WriteLine("M30");
                            sw.WriteLine("%");
                            // The finally block then disposes the writer again; Dispose after
                            // Close has no further effect.
                            sw.Close();
                        }
                        finally
                        {
                            // The null test guards the Dispose call.
                            if (sw != null)
                            {
                                sw.Dispose();
                            }
                        }
                    }
                }

                // The closing U runs after normal completion, when the file prompt is not OK, and
                // when Form5 does not return OK. Every return above skips it.
                using (ResultBuffer rb50 = new ResultBuffer())
                {
                    rb50.Add(new TypedValue((int)LispDataType.Text, "U"));

                    acedCmd(rb50.ResbufObject);
                }
                acEd.WriteMessage("\n　");
                acEd.WriteMessage("\n　");
                acEd.WriteMessage("\nNC-POK1");
                acEd.WriteMessage("\n終了します");
            }
            else
            {
                // Shown only when the trial check above found no match. Nothing else in the
                // command runs.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
            }
        }

    }
}
