/*
 * Turns polylines picked in the drawing into a G-code file for an open-pocket cut, after asking
 * for an origin point, feed, spindle speed, heights, depth step, a coordinate-setting point, an
 * offset spacing and a cutter-compensation mode. For each picked outline it labels the first
 * vertex, asks for a direction and a start point, places _measure points to find the nearest one
 * to the start, and can draw offset copies of the outline out to that distance. The user then
 * picks work polylines one at a time. Each is broken into nine-field string records per vertex,
 * and those records are written as G01/G02/G03 moves, one pass per depth step. Many method locals
 * (cenpoint1/2, index, latest_x/y, fieldIndex, flg) carry state between the outline loop, the work
 * loop and the pass writer, so the order of those loops matters. The header is written once per
 * command; the footer is written only when the outline loop ends normally.
 */
using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GrxCAD.EditorInput;
using GrxCAD.Geometry;
using GrxCAD.Runtime;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace selrenex
{
    public partial class CuttingPathPlugin : Form1
    {
        /// <summary>
        /// Every cancelled or out-of-range prompt returns at once. A return after the NC file is
        /// opened leaves that file without the M05/M09/M30/% footer, and any return skips the two U
        /// tokens and closing messages at the end of the method.
        /// </summary>
        [CommandMethod("NC-POK3")]
        public void GenerateSelectedOpenPocket()
        {
            // Job holds the parameters as strings in testData1 to testData10. It is shown modally
            // before generation, and the values are parsed back from it after it closes, so
            // whatever Job holds at that point is what gets used.
            Form5 Job = new Form5();
            // Receives the chosen file name before it is shown. It is shown only when a file with
            // that name already exists, and Cancel ends the command.
            Form6 overwriteDialog = new Form6();
            // In the record builders, cenpoint1 is set at the end of each vertex step to vertex
            // i+1, or to vertex i at the last vertex. At the next step it therefore equals the
            // current vertex. The pass writer sets it to 999 first, then uses it as a temporary
            // and as the last end point written.
            double cenpoint1X = 0;//円の始点X(start point of the circle arc)
            double cenpoint1Y = 0;//円の始点Y(start point of the circle arc)
            // cenpoint2 takes the vertex handled while index is 0, which is vertex 0 of a work
            // polyline. It becomes the end point of the record built at the last vertex, which
            // joins the last vertex back to the first.
            double cenpoint2X = 0;//円の終点X(end point of the circle arc)
            double cenpoint2Y = 0;//円の終点Y(end point of the circle arc)
            // The origin pick. Every X/Y written to the NC file subtracts cpx/cpy, so program
            // coordinates are relative to this point.
            Double cpx = 0;
            Double cpy = 0;
            Double cpz = 0;
            // The start point picked for the current outline. Every pass begins with an X/Y line
            // to this point, made relative to the origin.
            double startX = 0;
            double startY = 0;
            // Only its 0 and 1 states are used: 0 means the next vertex read is the first of its
            // polyline.
            double vertexFlag = 0;
            // The seg* values are the nine fields of the record currently being parsed in the pass
            // writer. After field 8 they mean the same thing in both directions, apart from the
            // start/end swap done for direction 2.
            double segEndX = 0;
            double segEndY = 0;
            double segStartX = 0;
            double segStartY = 0;
            double segCenterX = 0;
            double segCenterY = 0;
            double segAngle = 0;
            double segRadius = 0;
            double segEndAngle = 0;
            // Field position 0 to 8 inside a record. It is not reset between passes or polylines.
            // Records always hold nine entries, so it is back at 0 whenever a full record has been
            // read.
            int fieldIndex = 0;
            // flg becomes 1 after the header is written, so the header appears once per command.
            // flg2 is bookkeeping inside the pass writer.
            int flg = 0, flg2 = 0;
            // While index is 0, the next vertex uses itself as the angle reference and stores
            // itself in cenpoint2. Afterwards index is nonzero, and cenpoint1 is the reference.
            int index = 0;
            // 1 cuts from the labelled end A, 2 from the opposite end. The value is read once per
            // outline and applies to every work polyline picked for that outline.
            int direction = 0;
            Point2d pointArc;
            // The distance from the start pick to the nearest _measure point. It bounds the offset
            // loop.
            double nearestDistance = 0;
            double distance = 0;
            // Holds the first vertex of the outline for the A label, then the start pick, then the
            // last vertex processed in the work loop.
            double latest_x = 0;
            double latest_y = 0;
            // The Z of the first outline vertex, used as the Z of the A label's insertion point.
            double Z_axis = 0;
            // The current cutting Z. It is set to the start height before each work polyline and
            // moves by the step after every pass.
            double Depth = 0;

            // Counts the POINT entities visited in the nearest-point search, summed over all
            // outlines.
            int i_object = 0;

            // ドキュメント、データベース、編集
            Document doc = GrxCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // dbSource and dbdst refer to the same database of the active document. Every
            // transaction below works on that one database.
            Database dbSource = doc.Database;
            Database dbdst = doc.Database;
            Editor ed = doc.Editor;

            // The command continues only when the current year and month match one of the two
            // pairs tested below. In any other month trialFlg stays 0, and a message box ends the
            // command before any prompt. trialFlg starts at 0, so the trialFlg == 0 part of each
            // test holds when it is checked.
            DateTime now = DateTime.Now;
            int year = now.Year;
            int month = now.Month;
            int trialFlg = 0;
            if (year == 2025 && month == 1 && trialFlg == 0)
            {
                trialFlg = 1;
            }
            if (year == 2025 && month == 2 && trialFlg == 0)
            {
                trialFlg = 1;
            }
            if (trialFlg != 1)
            {
                MessageBox.Show("体験期限が過ぎました", "体験版");
                return;
            }

            //原点ポイント取得（始点data）
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                // The transaction is committed only after a valid origin pick. A cancelled pick
                // prints the status and returns before the file prompt.
                ed.WriteMessage("\n開形状の選択堀込加工プログラム");
                PromptPointOptions ppo = new PromptPointOptions("\n原点ポイント: ");
                PromptPointResult ppr = ed.GetPoint(ppo);
                if (ppr.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", ppr.Value.X, ppr.Value.Y, ppr.Value.Z);

                    // The tokens set object snap to none and then place a TEXT "O" at the origin,
                    // with height 5 and rotation 0. Turning snap off keeps later point tokens,
                    // such as the text and offset side points, from snapping to nearby geometry.
                    using (ResultBuffer rb = new ResultBuffer())
                    {
                        rb.Add(new TypedValue((int)LispDataType.Text, "osnap"));
                        rb.Add(new TypedValue((int)LispDataType.Text, "none"));
                        rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                        rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ppr.Value.X, ppr.Value.Y)));
                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                        rb.Add(new TypedValue((int)LispDataType.Double, 0));
                        rb.Add(new TypedValue((int)LispDataType.Text, "O"));
                        acedCmd(rb.ResbufObject);
                    }
                    // Kept as the base point for the later coordinate-setting prompt and as the
                    // offset subtracted from all output X/Y.
                    cpx = ppr.Value.X;
                    cpy = ppr.Value.Y;
                    cpz = ppr.Value.Z;
                    tr.Commit();
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", ppr.Status);
                    return;
                }
            }

            // Clears the pickfirst handling of the editor before the prompts that follow. The
            // returned result is not kept.
            ed.SelectImplied();

            //NCデータ作成ファイルの記入
            PromptFileNameResult fileResult = ed.GetFileNameForOpen("NCデータ作成ファイルを記入");
            ed.WriteMessage("\nﾌｧｲﾙ名： {0}", fileResult.StringResult);//記入ファイル名を確認

            // Form6 needs the name before it can be shown, so it is passed in ahead of the
            // existence check.
            overwriteDialog.testData111 = fileResult.StringResult;//記入したファイル名をform6に伝達

            // File.Exists returns false for null or an empty path, so a cancelled file prompt
            // skips the overwrite dialog and is stopped by the status test below.
            if (File.Exists(fileResult.StringResult))
            {
                // (If same name NC file exists then ask whether overwrite) これまで使われているﾌｧｲﾙ名なら
                if (GrxCAD.ApplicationServices.Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
                {
                    ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                    return;// ﾌﾟﾛｸﾞﾗﾑ実行を中断 cancel
                }
            }
            if (fileResult.Status == PromptStatus.OK)
            {
                ed.WriteMessage("\n結果は {0} です", fileResult.StringResult);
                // The suffix is appended to the full name, so "part.nc" gives "part.nc.txt" beside
                // it.
                string OutPutFileName1 = fileResult.StringResult + ".txt";
                //(Define the feed rate)　送り速度
                PromptIntegerOptions feedRate = new PromptIntegerOptions("\n工具送り速度は:");
                // The integer is stored with three decimals, so 300 becomes "300.000". The header
                // later prints it with F{0:0} as F300.
                PromptIntegerResult feedRateResult = ed.GetInteger(feedRate);
                if (feedRateResult.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", feedRateResult.Value);
                    //形式を調整
                    Job.testData1 = feedRateResult.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", feedRateResult.Status);
                    return;
                }

                // (Define the number of revolutions per minute for working)　ﾜｰｷﾝｸﾞの回転数
                PromptIntegerOptions recoNum = new PromptIntegerOptions("\n工具回転数は:");
                // Stored the same way as the feed. The header prints it with S{0:0}, so 1200
                // becomes S1200.
                PromptIntegerResult recoNumResult = ed.GetInteger(recoNum);

                if (recoNumResult.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", recoNumResult.Value);
                    //形式を調整
                    Job.testData2 = recoNumResult.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", recoNumResult.Status);

                    return;
                }

                //Define the escape height
                PromptDoubleOptions Height = new PromptDoubleOptions("\n早送り高さは:");
                // The rapid height is used three times: in the G92 line, in the first G00 move,
                // and in the G00Z retract after every pass.
                PromptDoubleResult HeightResult = ed.GetDouble(Height);

                if (HeightResult.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", HeightResult.Value);
                    //形式を調整
                    Job.testData3 = HeightResult.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", HeightResult.Status);

                    return;
                }

                //Define the workpiece surface height
                PromptDoubleOptions wpHeight = new PromptDoubleOptions("\n加工開始高さは:");
                // The first pass cuts at this height, and each pass approaches at 5 above it. With
                // 0 the file gets Z5.000, then G01Z0.000.
                PromptDoubleResult wpHeightResult = ed.GetDouble(wpHeight);

                if (wpHeightResult.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", wpHeightResult.Value);
                    //formatting
                    Job.testData4 = wpHeightResult.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", wpHeightResult.Status);

                    return;
                }

                //Define the end height

                PromptDoubleOptions endHeight = new PromptDoubleOptions("\n加工終了高さは:");
                // The depth loop runs while Depth is at or above this value, so it is the lowest Z
                // a pass can reach.
                PromptDoubleResult endHeightResult = ed.GetDouble(endHeight);

                if (endHeightResult.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", endHeightResult.Value);
                    Job.testData5 = endHeightResult.Value.ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", endHeightResult.Status);
                    return;
                }

                //stepping　加工ｽﾃｯﾌﾟ
                PromptDoubleOptions stepping = new PromptDoubleOptions("\n加工ｽﾃｯﾌﾟは:");
                // Must be negative. That is only checked after the Job dialog closes, so a
                // positive value is accepted here and rejected later.
                PromptDoubleResult steppingingResult = ed.GetDouble(stepping);

                if (steppingingResult.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", steppingingResult.Value);
                    Job.testData6 = steppingingResult.Value.ToString("0.000");

                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", steppingingResult.Status);

                    return;
                }

                //set up the coordinate system of NC machining programing　座標系設定ポイント
                PromptPointOptions pro = new PromptPointOptions("\n座標系設定ポイント: ");
                // The rubber-band line starts at the origin, so the user sees the offset being
                // entered.
                pro.BasePoint = new Point3d(cpx, cpy, cpz);
                pro.UseBasePoint = true;
                pro.UseDashedLine = true;
                PromptPointResult result = ed.GetPoint(pro);
                if (result.Status == PromptStatus.OK)
                {
                    // The Z printed is the rapid height, not the picked Z. The picked Z is not
                    // used.
                    ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", result.Value.X, result.Value.Y, HeightResult.Value);
                    // Stored relative to the origin. With origin (100,50) and pick (90,40),
                    // testData7/8 are "-10.000" and "-10.000", which appear in the G92 and first
                    // G00 lines.
                    Job.testData7 = (result.Value.X - cpx).ToString("0.000");
                    Job.testData8 = (result.Value.Y - cpy).ToString("0.000");
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", result.Status);

                    return;
                }

                // define offset space //ｵﾌｾｯﾄ間隔
                PromptDoubleOptions offset = new PromptDoubleOptions("\nｵﾌｾｯﾄ間隔は:");
                // The same spacing is the _measure interval and the step between successive
                // _offset distances.
                PromptDoubleResult offsetResult = ed.GetDouble(offset);

                if (offsetResult.Status == PromptStatus.OK)
                {
                    Job.testData9 = offsetResult.Value.ToString("0.000");
                    ed.WriteMessage("\n結果は {0} です", offsetResult.Value);
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", offsetResult.Status);

                    return;
                }

                // utilizing the radius of the tool and offset調整
                // Tool ﾙﾊﾟｽ補正値　--0,  1,  2
                // correction type　　   G40, G41 , G42
                PromptDoubleOptions compensation = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                // Read as a double. For the accepted values 0, 1 and 2, ToString gives "0", "1"
                // and "2", which int.Parse reads back after the dialog.
                PromptDoubleResult compensationResult = ed.GetDouble(compensation);

                if (compensationResult.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n工具径補正は{0}", compensationResult.Value);
                    Job.testData10 = compensationResult.Value.ToString();
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", compensationResult.Status);

                    return;
                }
                // Any other number, such as 1.5, ends the command here. That happens before the
                // Job dialog and before any file is written.
                if (compensationResult.Value != 0 && compensationResult.Value != 1 && compensationResult.Value != 2)
                {
                    ed.WriteMessage("\n入力値が範囲外です、中断します");
                    return;
                }
                //Primary work　一次加工ﾃﾞｰﾀ作成
                if (GrxCAD.ApplicationServices.Application.ShowModalDialog(Job) == System.Windows.Forms.DialogResult.OK)//form5の画面表示
                {

                    // The values are parsed from Job rather than from the prompt results, so
                    // values changed in the dialog are the ones used.
                    double testData1 = double.Parse(Job.testData1);
                    double testData2 = double.Parse(Job.testData2);
                    double testData3 = double.Parse(Job.testData3);
                    double testData4 = double.Parse(Job.testData4);
                    double testData5 = double.Parse(Job.testData5);
                    double testData6 = double.Parse(Job.testData6);
                    double testData9 = double.Parse(Job.testData9);
                    double testData7 = double.Parse(Job.testData7);
                    double testData8 = double.Parse(Job.testData8);
                    int testData10 = int.Parse(Job.testData10);
                    // The checks run after the dialog, so they also cover values edited there. A
                    // step of 0 would leave Depth unchanged and the depth loop would not end,
                    // which is why the step must be below zero.
                    if (testData6 >= 0)
                    {
                        ed.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します");
                        return;
                    }
                    if (testData9 <= 0)
                    {
                        ed.WriteMessage("\nｵﾌｾｯﾄ間隔はプラスの値を入力してください、中断します");
                        return;
                    }

                    // The summary file is created or overwritten and closed before the NC file is
                    // opened. Its content only echoes the parameters.
                    StreamWriter w = new StreamWriter(OutPutFileName1);
                    w.WriteLine("NCﾃﾞｰﾀ名=" + fileResult.StringResult);
                    w.WriteLine("");
                    w.WriteLine("工具送り速度=" + testData1);
                    w.WriteLine("工具回転数=" + testData2);
                    w.WriteLine("早送り高さ=" + testData3);
                    w.WriteLine("加工開始高さ=" + testData4);
                    w.WriteLine("加工終了高さ=" + testData5);
                    w.WriteLine("加工ｽﾃｯﾌﾟ=" + testData6);
                    w.WriteLine("");
                    w.WriteLine("座標系設定 X=" + testData7.ToString("0.000"));
                    w.WriteLine("座標系設定 Y=" + testData8.ToString("0.000"));
                    w.WriteLine("ｵﾌｾｯﾄ間隔=" + testData9.ToString("0.000"));
                    w.WriteLine("");
                    // testData10 is 0, 1 or 2 unless the dialog changed it, so at most one of
                    // these three lines is written.
                    if (testData10 == 0)
                    {
                        w.WriteLine("工具径補正　G40");
                    }
                    if (testData10 == 1)
                    {
                        w.WriteLine("工具径補正　G41");
                    }
                    if (testData10 == 2)
                    {
                        w.WriteLine("工具径補正　G42");
                    }
                    w.WriteLine("");
                    w.Close();

                    //Output NC data in string style　文字列ｽﾀｲﾙでNCﾃﾞｰﾀ出力

                    using (StreamWriter file = new StreamWriter(fileResult.StringResult))
                    {
                        // NC receives the records of each picked outline and each lead-in record.
                        // The pass writer reads its records only from p, which is filled per work
                        // polyline and cleared after it.
                        List<string> NC = new List<string>();
                        List<string> p = new List<string>();

                        // g.GetEnt holds the pick result. Both its status and the DXF class name
                        // of the picked object are checked before the outline loop starts.
                        classGetEnt g = new classGetEnt("\nポリラインを選択:");
                        if (g.GetEnt.Status != PromptStatus.OK)
                        {
                            ed.WriteMessage("\nステータス {0}", g.GetEnt.Status);
                            return;
                        }
                        ed.WriteMessage("\n図形は: {0}", g.GetEnt.ObjectId.ObjectClass.DxfName);
                        // LWPOLYLINE is the DXF name of a lightweight polyline. Any other object
                        // ends the command here, before the header is written.
                        if (g.GetEnt.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                        {
                            ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                            return;
                        }

                        // The outer loop reads one outline per pick and ends when the pick is not
                        // an LWPOLYLINE or is ended by Enter/Esc. The footer is written only after
                        // that exit.
                        while (g.GetEnt.Status == PromptStatus.OK && g.GetEnt.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                        {
                            // A read transaction for one picked outline. It is committed after the
                            // vertex records are built.
                            using (Transaction tr = dbSource.TransactionManager.StartTransaction())
                            {
                                var entRes = g.GetEnt;
                                // If the cast gives null, no records, no A label and no view
                                // change are made, but the direction and start prompts still
                                // follow.
                                var ent = tr.GetObject(entRes.ObjectId, OpenMode.ForRead) as Polyline;

                                // vertexFlag makes only the first vertex of each source polyline set
                                // latest_x/y and Z_axis. Those set the position of the "A" label.
                                vertexFlag = 0;
                                if (ent != null)
                                {
                                    // Builds one nine-field record per vertex: end X/Y (vertex
                                    // i+1, or cenpoint2 at the last vertex), start X/Y (vertex i),
                                    // centre X/Y, angle, radius and end angle. Straight segments
                                    // store sentinels in place of the last five fields.
                                    for (int i = 0; i <= ent.NumberOfVertices - 1; i++)
                                    {
                                        if (vertexFlag == 0)
                                        {
                                            latest_x = ent.GetPoint3dAt(i).X;
                                            latest_y = ent.GetPoint3dAt(i).Y;
                                            Z_axis = ent.GetPoint3dAt(i).Z;//z
                                            vertexFlag = 1;

                                        }
                                        // For vertices after the first one handled, the angle
                                        // reference is cenpoint1, the vertex stored at the end of
                                        // the previous step.
                                        if (index != 0)
                                        {
                                            CircularArc3d arc = ent.GetArcSegmentAt(i);
                                            // v1 runs from the arc centre to the point
                                            // Polar2Points returns for angle 0 and distance 10.
                                            // The angle of the reference point is measured from
                                            // v1.
                                            pointArc = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), 0, 10);
                                            Vector2d v1 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(pointArc);
                                            Vector2d v2 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(cenpoint1X, cenpoint1Y));
                                            Vector2d v3;
                                            if (i == ent.NumberOfVertices - 1)
                                            {
                                                v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(
                                                    new Point2d(cenpoint2X, cenpoint2Y));
                                            }
                                            else
                                            {
                                                v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(
                                                    new Point2d(ent.GetPoint3dAt((i + 1)).X, ent.GetPoint3dAt((i + 1)).Y));

                                            }
                                            // GetAngleTo gives an unsigned angle from 0 to pi.
                                            // When the reference point is not above the centre,
                                            // the angle is replaced by 6.28318 minus it, so the
                                            // result covers a full turn. An angle of 1.571 below
                                            // the centre becomes 4.712.
                                            double time1 = v1.GetAngleTo(v2);
                                            double time2 = v1.GetAngleTo(v3);
                                            if (cenpoint1Y - arc.Center.Y <= 0) { time1 = 6.28318 - time1; time2 = 6.28318 - time2; }
                                            if ((cenpoint1Y - arc.Center.Y) > 0 && time1 > 3.14159) { time1 = 6.28318 - time1; time2 = 6.28318 - time2; }
                                            Point2d pointArc1 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), time1 + arc.EndAngle, arc.Radius);

                                            // A returned arc with radius 1 centred at the origin
                                            // is recorded as a straight segment. Its centre fields
                                            // are 9999.999, and its last three fields are 0.001
                                            // for the closing record and 0.000 otherwise. The pass
                                            // writer compares the parsed values against these
                                            // exact numbers.
                                            if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                            {
                                                // At the last vertex the end point is cenpoint2, so
                                                // the record closes the shape back to the stored
                                                // first vertex.
                                                if (i == ent.NumberOfVertices - 1)
                                                {
                                                    NC.Add(cenpoint2X.ToString("0.000"));
                                                    NC.Add(cenpoint2Y.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    NC.Add(ent.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    NC.Add(ent.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }
                                                NC.Add(ent.GetPoint3dAt(i).X.ToString("0.000"));
                                                NC.Add(ent.GetPoint3dAt(i).Y.ToString("0.000"));
                                                NC.Add("9999.999");
                                                NC.Add("9999.999");
                                                if (i == ent.NumberOfVertices - 1)
                                                {
                                                    NC.Add("0.001");
                                                    NC.Add("0.001");
                                                    NC.Add("0.001");
                                                }
                                                else
                                                {
                                                    NC.Add("0.000");
                                                    NC.Add("0.000");
                                                    NC.Add("0.000");
                                                }
                                            }
                                            else
                                            {
                                                // A real arc record carries the centre, the computed
                                                // angle in time1, the radius and the arc's EndAngle.
                                                // The writer later uses these to choose between G02
                                                // and G03.
                                                if (i == ent.NumberOfVertices - 1)
                                                {
                                                    NC.Add(cenpoint2X.ToString("0.000"));
                                                    NC.Add(cenpoint2Y.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    NC.Add(ent.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    NC.Add(ent.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }
                                                NC.Add(ent.GetPoint3dAt(i).X.ToString("0.000"));
                                                NC.Add(ent.GetPoint3dAt(i).Y.ToString("0.000"));
                                                NC.Add(arc.Center.X.ToString("0.000"));
                                                NC.Add(arc.Center.Y.ToString("0.000"));
                                                NC.Add(time1.ToString("0.000"));
                                                NC.Add(arc.Radius.ToString("0.000"));
                                                NC.Add(arc.EndAngle.ToString("0.000"));
                                            }
                                        }
                                        else
                                        {
                                            // The first vertex handled while index is 0 uses its
                                            // own position as the angle reference, because no
                                            // earlier vertex has been stored yet.
                                            CircularArc3d arc = ent.GetArcSegmentAt(i);
                                            pointArc = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), 0, 10);
                                            Vector2d v1 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(pointArc);
                                            Vector2d v2 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(ent.GetPoint3dAt(i).X, ent.GetPoint3dAt(i).Y));
                                            Vector2d v3;
                                            if (i == ent.NumberOfVertices - 1)
                                            {
                                                v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(
                                                    new Point2d(cenpoint2X, cenpoint2Y));
                                            }
                                            else
                                            {
                                                v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(
                                                    new Point2d(ent.GetPoint3dAt((i + 1)).X, ent.GetPoint3dAt((i + 1)).Y));
                                            }
                                            double time1 = v1.GetAngleTo(v2);
                                            double time2 = v1.GetAngleTo(v3);
                                            // The same full-turn mapping as above, tested against
                                            // vertex i's Y instead of cenpoint1.
                                            if (ent.GetPoint3dAt(i).Y - arc.Center.Y <= 0) { time1 = 6.28318 - time1; time2 = 6.28318 - time2; }


                                            if ((ent.GetPoint3dAt(i).Y - arc.Center.Y > 0) && time1 > 3.14159) { time1 = 6.28318 - time1; time2 = 6.28318 - time2; }


                                            Point2d pointArc1 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), time1 + arc.EndAngle, arc.Radius);

                                            if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                            {
                                                if (i == ent.NumberOfVertices - 1)
                                                {
                                                    NC.Add(cenpoint2X.ToString("0.000"));
                                                    NC.Add(cenpoint2Y.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    NC.Add(ent.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    NC.Add(ent.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }
                                                NC.Add(ent.GetPoint3dAt(i).X.ToString("0.000"));
                                                NC.Add(ent.GetPoint3dAt(i).Y.ToString("0.000"));
                                                NC.Add("9999.999");
                                                NC.Add("9999.999");
                                                if (i == ent.NumberOfVertices - 1)
                                                {
                                                    NC.Add("0.001");
                                                    NC.Add("0.001");
                                                    NC.Add("0.001");
                                                }
                                                else
                                                {
                                                    NC.Add("0.000");
                                                    NC.Add("0.000");
                                                    NC.Add("0.000");
                                                }
                                            }
                                            else
                                            {
                                                if (i == ent.NumberOfVertices - 1)
                                                {
                                                    NC.Add(cenpoint2X.ToString("0.000"));
                                                    NC.Add(cenpoint2Y.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    NC.Add(ent.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    NC.Add(ent.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }

                                                NC.Add(ent.GetPoint3dAt(i).X.ToString("0.000"));
                                                NC.Add(ent.GetPoint3dAt(i).Y.ToString("0.000"));
                                                NC.Add(arc.Center.X.ToString("0.000"));
                                                NC.Add(arc.Center.Y.ToString("0.000"));
                                                NC.Add(time1.ToString("0.000"));
                                                NC.Add(arc.Radius.ToString("0.000"));
                                                NC.Add(arc.EndAngle.ToString("0.000"));

                                            }
                                            // Remembers this vertex as the closing target. index
                                            // then becomes nonzero, so only one vertex takes this
                                            // branch until index is reset at 633 or 776.
                                            cenpoint2X = ent.GetPoint3dAt(i).X;
                                            cenpoint2Y = ent.GetPoint3dAt(i).Y;
                                            index++;
                                        }
                                        // Stores the next vertex (or this one at the end) so the
                                        // following step's reference equals its own vertex.
                                        if (i == ent.NumberOfVertices - 1)
                                        {
                                            cenpoint1X = ent.GetPoint3dAt(i).X;
                                            cenpoint1Y = ent.GetPoint3dAt(i).Y;
                                        }
                                        else
                                        {
                                            cenpoint1X = ent.GetPoint3dAt(i + 1).X;
                                            cenpoint1Y = ent.GetPoint3dAt(i + 1).Y;
                                        }
                                    }
                                    flg2 = 0;
                                    tr.Commit();

                                    // The tokens switch to the top view and place a TEXT "A" of
                                    // height 5 at the outline's first vertex. This marks the end
                                    // that direction 1 starts from.
                                    using (ResultBuffer rb = new ResultBuffer())
                                    {
                                        rb.Add(new TypedValue((int)LispDataType.Text, "_view"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "_top"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(latest_x, latest_y, Z_axis)));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "A"));
                                        acedCmd(rb.ResbufObject);
                                    }
                                }
                                //******************CADのポイント********************

                                using (Transaction trPath = dbdst.TransactionManager.StartTransaction())
                                {
                                    // 1 starts at A, 2 starts at the opposite end. Any other value
                                    // ends the command below.
                                    PromptDoubleOptions directionOptions = new PromptDoubleOptions("\n加工方向は < A点ｽﾀｰﾄ--1 or Aの逆端点ｽﾀｰﾄ--2 >:");
                                    // The prompt and the rest of this block use a separate
                                    // transaction on the same database. It is committed once the
                                    // offsets are drawn.
                                    PromptDoubleResult directionResult = ed.GetDouble(directionOptions);

                                    if (directionResult.Status == PromptStatus.OK)
                                    {
                                        // The cast truncates, so 1.7 becomes direction 1. The
                                        // range check below tests the double itself, so 1.7 still
                                        // ends the command.
                                        direction = (int)directionResult.Value;
                                        ed.WriteMessage("\n加工方向は {0} です", directionResult.Value);

                                        // Sends U, which undoes the most recent command, right
                                        // after the direction is accepted.
                                        using (ResultBuffer rb = new ResultBuffer())
                                        {

                                            rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                                            acedCmd(rb.ResbufObject);
                                        }
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", directionResult.Status);

                                        return;
                                    }
                                    if (directionResult.Value != 1 && directionResult.Value != 2)
                                    {
                                        ed.WriteMessage("\n入力値が範囲外です、中断します");
                                        return;
                                    }
                                    PromptPointOptions cop = new PromptPointOptions("\nスタートポイントは: ");
                                    // This pick is the side point for every _offset, the centre of
                                    // the nearest-point search, and the X/Y of the first line of
                                    // each pass.
                                    PromptPointResult cpsr = ed.GetPoint(cop);

                                    if (cpsr.Status == PromptStatus.OK)
                                    {
                                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", cpsr.Value.X, cpsr.Value.Y, cpsr.Value.Z);
                                        startX = cpsr.Value.X;
                                        startY = cpsr.Value.Y;
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", cpsr.Status);

                                        return;
                                    }

                                    // Places a TEXT "S" at the start pick, then runs _measure on
                                    // the outline with the offset spacing, which puts POINT
                                    // objects along it. A length of 23 with spacing 5 gives points
                                    // at 5, 10, 15 and 20.
                                    using (ResultBuffer rb = new ResultBuffer())
                                    {
                                        rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(cpsr.Value.X, cpsr.Value.Y)));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "S"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "_measure"));
                                        rb.Add(new TypedValue((int)LispDataType.ObjectId, entRes.ObjectId));
                                        rb.Add(new TypedValue((int)LispDataType.Double, testData9));

                                        acedCmd(rb.ResbufObject);
                                    }
                                    // The filter matches every POINT entity in the drawing, not
                                    // just those from _measure, so all of them take part in the
                                    // search.
                                    TypedValue[] tvs1 = { new TypedValue((int)DxfCode.Start, "POINT") };
                                    SelectionFilter filter1 = new SelectionFilter(tvs1);
                                    PromptSelectionResult psr = ed.SelectAll(filter1);
                                    // Reset so that the first vertex of the next work polyline
                                    // takes the index == 0 branch.
                                    index = 0;
                                    if (psr.Status == PromptStatus.OK)
                                    {
                                        var fSet = new ObjectIdCollection(psr.Value.GetObjectIds());

                                        using (Transaction trs = doc.TransactionManager.StartTransaction())
                                        {
                                            // 10000 caps the search. A measured point farther than
                                            // that from the start is never chosen, and nearestDistance
                                            // stays 10000.
                                            nearestDistance = 10000;
                                            foreach (ObjectId objID in fSet)
                                            {
                                                i_object++;
                                                // For a POINT entity, GetStretchPoints gives its
                                                // location, so each grip is one candidate.
                                                using (Entity entity = trs.GetObject(objID, OpenMode.ForWrite) as Entity)
                                                {
                                                    Point3dCollection grips1 = new Point3dCollection();
                                                    entity.GetStretchPoints(grips1);
                                                    // The nearest measured point to the picked start is
                                                    // kept. Its distance, nearestDistance, limits how many
                                                    // offset passes are made.
                                                    foreach (Point3d grip1 in grips1)
                                                    {
                                                        // Z is dropped from both points, so the distance is
                                                        // measured in the XY plane only.
                                                        Point3d startPt = new Point3d(cpsr.Value.X, cpsr.Value.Y, 0);
                                                        distance = startPt.DistanceTo(new Point3d(grip1.X, grip1.Y, 0));
                                                        // With <=, a later point at the same distance
                                                        // replaces an earlier one.
                                                        if (distance <= nearestDistance)
                                                        {
                                                            nearestDistance = distance;
                                                            pointArc = new Point2d(grip1.X, grip1.Y);
                                                        }
                                                    }
                                                }
                                                trs.GetObject(objID, OpenMode.ForWrite).Erase();
                                            }
                                        }
                                    }
                                    // If no POINT entity was found, nearestDistance keeps its
                                    // previous value, which is 0 on the first outline, and then no
                                    // offsets are made.
                                    ed.WriteMessage("\nxxx  {0}", nearestDistance);

                                    //**************オフセットライン****************

                                    PromptDoubleOptions offpo = new PromptDoubleOptions("\n加工ﾗｲﾝのｵﾌｾｯﾄは <Yes--1 or No--2 >:");
                                    // Only 1 draws offsets. Any other accepted number skips them
                                    // without a message.
                                    PromptDoubleResult offres = ed.GetDouble(offpo);

                                    if (offres.Status == PromptStatus.OK)
                                    {
                                        direction = (int)directionResult.Value;
                                        ed.WriteMessage("\nｵﾌｾｯﾄは {0} です", offres.Value);
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", offres.Status);

                                        return;
                                    }
                                    if (offres.Value == 1)
                                    {
                                        double offsetcal = 0.00;
                                        offsetcal = testData9;
                                        // Offsets are made at one spacing, two spacings and so on
                                        // while still below nearestDistance, on the side of the picked
                                        // start point. Example: spacing 5 and nearestDistance 12 give
                                        // offsets at 5 and 10. The spacing was checked to be
                                        // positive above, so the loop ends.
                                        while (nearestDistance > offsetcal)
                                        {
                                            using (ResultBuffer rb = new ResultBuffer())
                                            {
                                                // Each _offset call offsets the original outline,
                                                // not the previous copy. It passes the distance, the
                                                // outline and the start pick as the side point, and
                                                // the empty token ends the command.
                                                rb.Add(new TypedValue((int)LispDataType.Text, "_offset"));
                                                rb.Add(new TypedValue((int)LispDataType.Double, offsetcal));
                                                rb.Add(new TypedValue((int)LispDataType.ObjectId, entRes.ObjectId));
                                                rb.Add(new TypedValue((int)LispDataType.Point3d, cpsr.Value));
                                                rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                                acedCmd(rb.ResbufObject);
                                            }
                                            offsetcal = offsetcal + testData9;
                                        }
                                    }

                                    // latest_x/y now hold the start pick. The lead-in record of
                                    // every work polyline for this outline uses them as its start
                                    // point.
                                    trPath.Commit();
                                    latest_x = cpsr.Value.X;
                                    latest_y = cpsr.Value.Y;
                                }

                                //*************ﾎﾟｲﾝﾄの消去***********
                                TypedValue[] tvs2 = { new TypedValue((int)DxfCode.Start, "POINT") };
                                SelectionFilter filter2 = new SelectionFilter(tvs2);
                                PromptSelectionResult psr2 = ed.SelectAll(filter2);
                                if (psr2.Status == PromptStatus.OK)
                                {
                                    var fSet2 = new ObjectIdCollection(psr2.Value.GetObjectIds());

                                    using (Transaction trs2 = doc.TransactionManager.StartTransaction())
                                    {
                                        foreach (ObjectId objID2 in fSet2)
                                        {
                                            using (Entity entity2 = trs2.GetObject(objID2, OpenMode.ForWrite) as Entity)
                                            {
                                                Point3dCollection grips2 = new Point3dCollection();
                                                entity2.GetStretchPoints(grips2);
                                                trs2.GetObject(objID2, OpenMode.ForWrite).Erase();
                                            }
                                        }
                                        trs2.Commit();
                                    }
                                }

                                //Starting　points  of nc cutting
                                //******************NCﾌｧｲﾙ   PrimaryNC****************

                                using (Transaction trNc = dbdst.TransactionManager.StartTransaction())
                                {
                                    // Set again per work polyline at 992. The value set here only
                                    // matters if no work polyline is processed.
                                    Depth = testData4;
                                    // The header is written once per command. G90 selects absolute
                                    // mode, G92 sets the current position to the
                                    // coordinate-setting offset at the rapid height, M03 starts
                                    // the spindle and M08 the coolant.
                                    if (flg == 0)
                                    {
                                        //Header of NC file
                                        file.WriteLine("%");
                                        file.WriteLine("G90");
                                        file.WriteLine("G92X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", testData7, testData8, testData3);
                                        file.WriteLine("S{0:0}", testData2);
                                        file.WriteLine("M03");
                                        file.WriteLine("M08");
                                        file.WriteLine("F{0:0}", testData1);
                                        file.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", testData7, testData8, testData3);
                                        flg = 1;
                                    }
                                    NC.Clear();

                                    // Work polylines are picked one by one until the pick is
                                    // cancelled or is not a lightweight polyline. A cancel or
                                    // wrong type at this first pick returns and leaves the file
                                    // without a footer.
                                    PromptEntityResult per = new classGetEnt("\n加工のポリラインを選択:").GetEnt;
                                    if (per.Status != PromptStatus.OK)
                                    {
                                        ed.WriteMessage("\nステータス {0}", per.Status);
                                        return;
                                    }
                                    ed.WriteMessage("\n図形は:{0}", per.ObjectId.ObjectClass.DxfName);
                                    if (per.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                                    {
                                        ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                        return;
                                    }
                                    vertexFlag = 0;

                                    while (per.Status == PromptStatus.OK && per.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                                    {
                                        // Reset per work polyline, so its vertex 0 sets cenpoint2
                                        // and becomes the closing target of its last record.
                                        index = 0;
                                        var workEnt = trNc.GetObject(per.ObjectId, OpenMode.ForRead) as Polyline;
                                        // The polyline is opened for write only to set colour
                                        // index 3, which marks it as processed in the drawing.
                                        workEnt.UpgradeOpen();
                                        workEnt.ColorIndex = 3;
                                        workEnt.DowngradeOpen();
                                        if ((PromptStatus.OK) == per.Status)
                                        {
                                            // The lead-in record runs from the start pick
                                            // (latest_x/y) to vertex 0, with sentinel centre
                                            // fields. For direction 2 the same fields are added in
                                            // reverse order.
                                            if (direction == 1)//方向A to B o BtoA
                                            {
                                                p.Add(workEnt.GetPoint3dAt(0).X.ToString("0.000"));//X
                                                p.Add(workEnt.GetPoint3dAt(0).Y.ToString("0.000"));//Y
                                                p.Add(latest_x.ToString("0.000"));//X
                                                p.Add(latest_y.ToString("0.000"));//Y
                                                p.Add("9999.999");//Cx
                                                p.Add("9999.999");//Cy
                                                p.Add("0.000");//Angle
                                                p.Add("0.000");//Radius
                                                p.Add("0.000");//End angle

                                            }
                                            else
                                            {
                                                p.Add("0.000");
                                                p.Add("0.000");
                                                p.Add("0.000");
                                                p.Add("9999.999");
                                                p.Add("9999.999");
                                                p.Add(workEnt.GetPoint3dAt(0).Y.ToString("0.000"));
                                                p.Add(workEnt.GetPoint3dAt(0).X.ToString("0.000"));
                                                p.Add(latest_y.ToString("0.000"));
                                                p.Add(latest_x.ToString("0.000"));
                                            }
                                            //************************************************************
                                            NC.AddRange(p);//list型　.AddRangeは複数の要素を一度にListに追加できる
                                            p.Clear();
                                            // The same nine-field record building as in the
                                            // outline loop, but into p. latest_x/y track the
                                            // vertex just handled.
                                            for (int i = 0; i <= workEnt.NumberOfVertices - 1; i++)
                                            {
                                                if (index != 0)
                                                {
                                                    CircularArc3d arc = workEnt.GetArcSegmentAt(i);
                                                    pointArc = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), 0, 10);
                                                    Vector2d v1 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(pointArc);
                                                    Vector2d v2 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(new Point2d(cenpoint1X, cenpoint1Y));
                                                    Vector2d v3;
                                                    if (i == workEnt.NumberOfVertices - 1)
                                                    {
                                                        v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(
                                                            new Point2d(cenpoint2X, cenpoint2Y));
                                                    }
                                                    else
                                                    {
                                                        v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(
                                                            new Point2d(workEnt.GetPoint3dAt((i + 1)).X, workEnt.GetPoint3dAt((i + 1)).Y));

                                                    }
                                                    double time1 = v1.GetAngleTo(v2);
                                                    double time2 = v1.GetAngleTo(v3);
                                                    if (cenpoint1Y - arc.Center.Y <= 0) { time1 = 6.28318 - time1; time2 = 6.28318 - time2; }
                                                    if ((cenpoint1Y - arc.Center.Y) > 0 && time1 > 3.14159) { time1 = 6.28318 - time1; time2 = 6.28318 - time2; }
                                                    Point2d pointArc1 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), time1 + arc.EndAngle, arc.Radius);
                                                    if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                                    {
                                                        if (i == workEnt.NumberOfVertices - 1)
                                                        {
                                                            p.Add(cenpoint2X.ToString("0.000"));
                                                            p.Add(cenpoint2Y.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            p.Add(workEnt.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                            p.Add(workEnt.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                        }
                                                        p.Add(workEnt.GetPoint3dAt(i).X.ToString("0.000"));
                                                        p.Add(workEnt.GetPoint3dAt(i).Y.ToString("0.000"));
                                                        p.Add("9999.999");
                                                        p.Add("9999.999");
                                                        if (i == workEnt.NumberOfVertices - 1)
                                                        {
                                                            p.Add("0.001");
                                                            p.Add("0.001");
                                                            p.Add("0.001");
                                                        }
                                                        else
                                                        {
                                                            p.Add("0.000");
                                                            p.Add("0.000");
                                                            p.Add("0.000");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (i == workEnt.NumberOfVertices - 1)
                                                        {
                                                            p.Add(cenpoint2X.ToString("0.000"));
                                                            p.Add(cenpoint2Y.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            p.Add(workEnt.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                            p.Add(workEnt.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                        }
                                                        p.Add(workEnt.GetPoint3dAt(i).X.ToString("0.000"));
                                                        p.Add(workEnt.GetPoint3dAt(i).Y.ToString("0.000"));
                                                        p.Add(arc.Center.X.ToString("0.000"));
                                                        p.Add(arc.Center.Y.ToString("0.000"));
                                                        p.Add(time1.ToString("0.000"));
                                                        p.Add(arc.Radius.ToString("0.000"));
                                                        p.Add(arc.EndAngle.ToString("0.000"));
                                                    }
                                                    // Overwritten again at the end of the same step, at
                                                    // 976.
                                                    latest_x = workEnt.GetPoint3dAt(i).X;
                                                    latest_y = workEnt.GetPoint3dAt(i).Y;
                                                }
                                                else
                                                {
                                                    CircularArc3d arc = workEnt.GetArcSegmentAt(i);
                                                    pointArc = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), 0, 10);
                                                    Vector2d v1 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(pointArc);
                                                    Vector2d v2 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(
                                                        new Point2d(workEnt.GetPoint3dAt(i).X, workEnt.GetPoint3dAt(i).Y));
                                                    Vector2d v3;
                                                    if (i == workEnt.NumberOfVertices - 1)
                                                    {
                                                        v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(
                                                            new Point2d(cenpoint2X, cenpoint2Y));
                                                    }
                                                    else
                                                    {
                                                        v3 = new Point2d(arc.Center.X, arc.Center.Y).GetVectorTo(
                                                            new Point2d(workEnt.GetPoint3dAt((i + 1)).X, workEnt.GetPoint3dAt((i + 1)).Y));
                                                    }
                                                    double time1 = v1.GetAngleTo(v2);
                                                    double time2 = v1.GetAngleTo(v3);
                                                    if (workEnt.GetPoint3dAt(i).Y - arc.Center.Y <= 0) { time1 = 6.28318 - time1; time2 = 6.28318 - time2; }
                                                    if ((workEnt.GetPoint3dAt(i).Y - arc.Center.Y > 0) && time1 > 3.14159) { time1 = 6.28318 - time1; time2 = 6.28318 - time2; }
                                                    Point2d pointArc1 = Polar2Points(new Point2d(arc.Center.X, arc.Center.Y), time1 + arc.EndAngle, arc.Radius);
                                                    if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                                    {
                                                        if (i == workEnt.NumberOfVertices - 1)
                                                        {
                                                            p.Add(cenpoint2X.ToString("0.000"));
                                                            p.Add(cenpoint2Y.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            p.Add(workEnt.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                            p.Add(workEnt.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                        }
                                                        p.Add(workEnt.GetPoint3dAt(i).X.ToString("0.000"));
                                                        p.Add(workEnt.GetPoint3dAt(i).Y.ToString("0.000"));
                                                        p.Add("9999.999");
                                                        p.Add("9999.999");
                                                        if (i == workEnt.NumberOfVertices - 1)
                                                        {
                                                            p.Add("0.001");
                                                            p.Add("0.001");
                                                            p.Add("0.001");
                                                        }
                                                        else
                                                        {
                                                            p.Add("0.000");
                                                            p.Add("0.000");
                                                            p.Add("0.000");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (i == workEnt.NumberOfVertices - 1)
                                                        {
                                                            p.Add(cenpoint2X.ToString("0.000"));
                                                            p.Add(cenpoint2Y.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            p.Add(workEnt.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                            p.Add(workEnt.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                        }
                                                        p.Add(workEnt.GetPoint3dAt(i).X.ToString("0.000"));
                                                        p.Add(workEnt.GetPoint3dAt(i).Y.ToString("0.000"));
                                                        p.Add(arc.Center.X.ToString("0.000"));
                                                        p.Add(arc.Center.Y.ToString("0.000"));
                                                        p.Add(time1.ToString("0.000"));
                                                        p.Add(arc.Radius.ToString("0.000"));
                                                        p.Add(arc.EndAngle.ToString("0.000"));
                                                    }
                                                    cenpoint2X = workEnt.GetPoint3dAt(i).X;
                                                    cenpoint2Y = workEnt.GetPoint3dAt(i).Y;
                                                    index++;
                                                }

                                                //Set the value of start and end coordinate
                                                if (i == workEnt.NumberOfVertices - 1)
                                                {
                                                    cenpoint1X = workEnt.GetPoint3dAt(i).X;
                                                    cenpoint1Y = workEnt.GetPoint3dAt(i).Y;
                                                }
                                                else
                                                {
                                                    cenpoint1X = workEnt.GetPoint3dAt(i + 1).X;
                                                    cenpoint1Y = workEnt.GetPoint3dAt(i + 1).Y;
                                                }
                                                latest_x = workEnt.GetPoint3dAt(i).X;
                                                latest_y = workEnt.GetPoint3dAt(i).Y;
                                            }
                                            flg2 = 0;
                                        }
                                        else { ed.WriteMessage("\nポリラインではありません"); }
                                        // Reversing p reverses the whole entry order. Records then
                                        // come last to first, and each record's fields are
                                        // mirrored, so [ex,ey,sx,sy,cx,cy,a,r,e] becomes
                                        // [e,r,a,cy,cx,sy,sx,ey,ex]. The parser uses the mirrored
                                        // field order for direction 2.
                                        if (direction == 2)
                                        {
                                            p.Reverse();
                                        }
                                        flg2 = 0;
                                        //**************************************************************************
                                        int loopFlag = 2;
                                        // Clears the end point carried from the record building
                                        // before the first pass.
                                        cenpoint1X = 999; cenpoint1Y = 999;
                                        int passStarted = 0;
                                        int compFlg = 0;
                                        Depth = testData4;
                                        int lastDepthFlg = 0;
                                        // Each pass cuts at Depth, then Depth grows by the step,
                                        // and passes repeat while Depth stays at or above the end
                                        // height. The step was therefore checked to be negative
                                        // above, so Depth falls under the end height.
                                        // Example: start 0, end -3, step -1 gives passes at 0, -1,
                                        // -2 and -3.
                                        while (Depth >= testData5)
                                        {

                                            // With loopFlag at 2, flg2 starts every pass at 0.
                                            if (loopFlag == 2)
                                                flg2 = 0;
                                            if (loopFlag == 1 && flg2 == 1)
                                                flg2 = 2;
                                            if (loopFlag == 1 && flg2 == 3)
                                                flg2 = 2;

                                            passStarted = 0;
                                            // Each pass re-reads all of p. Entries are routed by
                                            // fieldIndex, and the direction decides which variable
                                            // each position fills, so that after field 8 both
                                            // directions hold the same meaning.
                                            foreach (String pdata in p)
                                            {
                                                if (fieldIndex == 0)
                                                {
                                                    if (direction == 1)
                                                    {
                                                        segEndX = double.Parse(pdata);
                                                    }
                                                    else { segEndAngle = double.Parse(pdata); }
                                                    fieldIndex = 1;
                                                }
                                                else if (fieldIndex == 1)
                                                {
                                                    if (direction == 1)
                                                    {
                                                        segEndY = double.Parse(pdata);
                                                    }
                                                    else { segRadius = double.Parse(pdata); }

                                                    fieldIndex = 2;
                                                }
                                                else if (fieldIndex == 2)
                                                {
                                                    if (direction == 1)
                                                    {
                                                        segStartX = double.Parse(pdata);
                                                    }
                                                    else { segAngle = double.Parse(pdata); }
                                                    fieldIndex = 3;
                                                }
                                                else if (fieldIndex == 3)
                                                {
                                                    if (direction == 1)
                                                    {
                                                        segStartY = double.Parse(pdata);
                                                    }
                                                    else { segCenterY = double.Parse(pdata); }
                                                    fieldIndex = 4;
                                                }
                                                else if (fieldIndex == 4)//Circular Central Point
                                                {
                                                    if (direction == 1)
                                                    {
                                                        segCenterX = double.Parse(pdata);
                                                    }
                                                    else { segCenterX = double.Parse(pdata); }
                                                    fieldIndex = 5;
                                                }
                                                else if (fieldIndex == 5)
                                                {
                                                    if (direction == 1)
                                                    {
                                                        segCenterY = double.Parse(pdata);
                                                    }
                                                    else { segStartY = double.Parse(pdata); }
                                                    fieldIndex = 6;
                                                }
                                                else if (fieldIndex == 6)
                                                {
                                                    if (direction == 1)
                                                    {
                                                        segAngle = double.Parse(pdata);
                                                    }
                                                    else { segStartX = double.Parse(pdata); }
                                                    fieldIndex = 7;
                                                }
                                                else if (fieldIndex == 7)
                                                {
                                                    if (direction == 1)
                                                    {
                                                        segRadius = double.Parse(pdata);
                                                    }
                                                    else { segEndY = double.Parse(pdata); }
                                                    fieldIndex = 8;
                                                }
                                                else if (fieldIndex == 8)
                                                {
                                                    // Field 8 completes a record, so the output for that
                                                    // record happens in this branch.
                                                    if (direction == 1) { segEndAngle = double.Parse(pdata); }
                                                    else { segEndX = double.Parse(pdata); }
                                                    fieldIndex = 0;

                                                    // The first record of each pass writes the approach.
                                                    // X/Y go to the start pick relative to the origin,
                                                    // with no G word, so the modal motion from the
                                                    // previous line applies. Then a Z move to 5 above
                                                    // the start height and a G01 feed down to Depth.
                                                    if (passStarted == 0)
                                                    {
                                                        ed.WriteMessage("\nNCデータ作成中です。お待ちください。");
                                                        if (direction == 1)
                                                        {
                                                            // With startX 120 and cpx 100, the line is X20.000.
                                                            file.WriteLine("X{0:0.000}Y{1:0.000}", (startX - cpx), (startY - cpy));

                                                            // For direction 1, compensation starts with a move
                                                            // to the first record's start point. D1 selects
                                                            // offset register 1, and compFlg 1 makes later line
                                                            // records plain G01.
                                                            if (testData10 == 0)
                                                            {
                                                                file.WriteLine("Z{0:0.000}", testData4 + 5);
                                                                file.WriteLine("G01Z{0:0.000}", Depth);
                                                                file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (segStartX - cpx), (segStartY - cpy));
                                                                compFlg = 1;
                                                            }
                                                            if (testData10 == 1)
                                                            {
                                                                file.WriteLine("Z{0:0.000}", testData4 + 5);
                                                                file.WriteLine("G01Z{0:0.000}", Depth);
                                                                file.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (segStartX - cpx), (segStartY - cpy));
                                                                compFlg = 1;
                                                            }
                                                            if (testData10 == 2)
                                                            {
                                                                file.WriteLine("Z{0:0.000}", testData4 + 5);
                                                                file.WriteLine("G01Z{0:0.000}", Depth);
                                                                file.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (segStartX - cpx), (segStartY - cpy));
                                                                compFlg = 1;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // For direction 2, no compensation move is made
                                                            // here, and compFlg stays 0. The first line record
                                                            // of the pass therefore carries the G40/G41/G42
                                                            // code. The three branches write the same two lines.
                                                            file.WriteLine("X{0:0.000}Y{1:0.000}", (startX - cpx), (startY - cpy));
                                                            if (testData10 == 0)
                                                            {
                                                                file.WriteLine("Z{0:0.000}", testData4 + 5);
                                                                file.WriteLine("G01Z{0:0.000}", Depth);
                                                            }
                                                            if (testData10 == 1)
                                                            {
                                                                file.WriteLine("Z{0:0.000}", testData4 + 5);
                                                                file.WriteLine("G01Z{0:0.000}", Depth);
                                                            }
                                                            if (testData10 == 2)
                                                            {
                                                                file.WriteLine("Z{0:0.000}", testData4 + 5);
                                                                file.WriteLine("G01Z{0:0.000}", Depth);
                                                            }
                                                            compFlg = 0;
                                                        }
                                                        flg2 = 1;
                                                    }
                                                    passStarted = 1;
                                                    if (loopFlag == 1 && flg2 == 2 && compFlg == 0)
                                                        flg2 = 3;
                                                    // For direction 2, start and end are swapped, with
                                                    // cenpoint1 as a temporary, so each segment runs
                                                    // from vertex i+1 back to vertex i.
                                                    if (direction == 2)
                                                    {
                                                        cenpoint1X = segStartX;
                                                        cenpoint1Y = segStartY;
                                                        segStartX = segEndX;
                                                        segStartY = segEndY;
                                                        segEndX = cenpoint1X;
                                                        segEndY = cenpoint1Y;
                                                    }
                                                    else
                                                    {
                                                        cenpoint1X = segEndX;
                                                        cenpoint1Y = segEndY;
                                                    }


                                                    // Both centre fields at 9999.999 mark a straight
                                                    // record. The 0.001 triple below marks the closing
                                                    // record built at the last vertex.
                                                    if (segCenterX == 9999.999 && segCenterY == 9999.999)
                                                    {
                                                        if (segAngle == 0.001 && segRadius == 0.001 && segEndAngle == 0.001)
                                                        {
                                                            if (direction == 1)
                                                            {
                                                                // line--------------------
                                                                if ((segEndX != 0.00 || segEndY != 0.00) && loopFlag == 1)
                                                                {
                                                                    if (compFlg == 1)
                                                                    {
                                                                        file.WriteLine("G01X{0:0.000}Y{1:0.000}", segEndX - cpx, segEndY - cpy);

                                                                    }
                                                                    else
                                                                    {
                                                                        if (testData10 == 0)
                                                                        {
                                                                            file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", segEndX - cpx, segEndY - cpy);
                                                                        }
                                                                        if (testData10 == 1)
                                                                        {
                                                                            file.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", segEndX - cpx, segEndY - cpy);
                                                                        }
                                                                        if (testData10 == 2)
                                                                        {
                                                                            file.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", segEndX - cpx, segEndY - cpy);
                                                                        }
                                                                        compFlg = 1;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // After the reverse, the closing record comes first
                                                                // for direction 2, and its swapped end is the last
                                                                // vertex. The pass therefore moves from the start
                                                                // pick to that far end before following the segments
                                                                // back. The exact (0,0) test gives the same move.
                                                                if (segEndX == 0.00 && segEndY == 0.00)
                                                                {
                                                                    if (compFlg == 1)
                                                                    {
                                                                        file.WriteLine("G01X{0:0.000}Y{1:0.000}", segEndX - cpx, segEndY - cpy);
                                                                    }
                                                                    else
                                                                    {
                                                                        if (testData10 == 0)
                                                                        {
                                                                            file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", segEndX - cpx, segEndY - cpy);
                                                                        }
                                                                        if (testData10 == 1)
                                                                        {
                                                                            file.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", segEndX - cpx, segEndY - cpy);
                                                                        }
                                                                        if (testData10 == 2)
                                                                        {
                                                                            file.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", segEndX - cpx, segEndY - cpy);
                                                                        }
                                                                        compFlg = 1;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (loopFlag == 2)
                                                                    {
                                                                        if (compFlg == 1)
                                                                        {
                                                                            file.WriteLine("G01X{0:0.000}Y{1:0.000}", segEndX - cpx, segEndY - cpy);
                                                                        }
                                                                        else
                                                                        {
                                                                            if (testData10 == 0)
                                                                            {
                                                                                file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", segEndX - cpx, segEndY - cpy);
                                                                            }
                                                                            if (testData10 == 1)
                                                                            {
                                                                                file.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", segEndX - cpx, segEndY - cpy);
                                                                            }
                                                                            if (testData10 == 2)
                                                                            {
                                                                                file.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", segEndX - cpx, segEndY - cpy);
                                                                            }
                                                                            compFlg = 1;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (compFlg == 1)
                                                                        {
                                                                            file.WriteLine("G01X{0:0.000}Y{1:0.000}", segStartX - cpx, segStartY - cpy);

                                                                        }
                                                                        else
                                                                        {
                                                                            if (testData10 == 0)
                                                                            {
                                                                                file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", segStartX - cpx, segStartY - cpy);
                                                                            }
                                                                            if (testData10 == 1)
                                                                            {
                                                                                file.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", segStartX - cpx, segStartY - cpy);
                                                                            }
                                                                            if (testData10 == 2)
                                                                            {
                                                                                file.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", segStartX - cpx, segStartY - cpy);
                                                                            }
                                                                            compFlg = 1;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // An ordinary straight record, which is every
                                                            // non-closing line, is a plain G01 to its end point
                                                            // in both directions.
                                                            file.WriteLine("G01X{0:0.000}Y{1:0.000}", segEndX - cpx, segEndY - cpy);
                                                        }
                                                        cenpoint1X = segEndX;
                                                        cenpoint1Y = segEndY;
                                                    }
                                                    else
                                                    {
                                                        // The two candidate points lie at angle plus and
                                                        // minus end angle from the centre. The end point
                                                        // (direction 1) or swapped start point (direction 2)
                                                        // is compared with them within an open window of 0.1
                                                        // in X and Y.
                                                        Point2d pointArc1 = Polar2Points(new Point2d(segCenterX, segCenterY), segAngle + segEndAngle, segRadius);
                                                        Point2d pointArc21 = Polar2Points(new Point2d(segCenterX, segCenterY), segAngle - segEndAngle, segRadius);

                                                        //*********************************  G2--２  G3--３
                                                        if (direction == 1)//direction A TO B
                                                        {
                                                            if (segEndX > (pointArc1.X - 0.1) && segEndX < (pointArc1.X + 0.1) && segEndY > (pointArc1.Y - 0.1) && segEndY < (pointArc1.Y + 0.1))
                                                            { file.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", segEndX - cpx, segEndY - cpy, segCenterX - segStartX, segCenterY - segStartY); cenpoint1X = segEndX; cenpoint1Y = segEndY; }
                                                            else
                                                            {
                                                                file.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", segEndX - cpx, segEndY - cpy, segCenterX - segStartX, segCenterY - segStartY);
                                                                cenpoint1X = segEndX;
                                                                cenpoint1Y = segEndY;
                                                            }
                                                        }
                                                        else//direction B TO A
                                                        {
                                                            // Direction 2 compares the swapped start point with
                                                            // the point at angle minus end angle, because the
                                                            // segment is run backwards.
                                                            if (segStartX > (pointArc21.X - 0.1) && segStartX < (pointArc21.X + 0.1) && segStartY > (pointArc21.Y - 0.1) && segStartY < (pointArc21.Y + 0.1))
                                                            { file.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", segEndX - cpx, segEndY - cpy, segCenterX - segStartX, segCenterY - segStartY); cenpoint1X = segEndX; cenpoint1Y = segEndY; }
                                                            else
                                                            {
                                                                file.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", segEndX - cpx, segEndY - cpy, segCenterX - segStartX, segCenterY - segStartY);
                                                                cenpoint1X = segEndX;
                                                                cenpoint1Y = segEndY;
                                                            }
                                                        }
                                                    }
                                                }

                                            }

                                            // A negative step lowers Depth. Example: start 0, step
                                            // -1 moves the next pass from 0 to -1.
                                            Depth = Depth + testData6;
                                            // If a step jumps past the end height from a pass above
                                            // it, Depth is clamped to the end height so the floor is
                                            // cut exactly once. The flag keeps the clamp from firing
                                            // again. Example: start 0, end -2.5, step -1 gives
                                            // passes at 0, -1, -2 and -2.5; the next value, -3.5,
                                            // ends the loop.
                                            if (testData5 > Depth && lastDepthFlg == 0 && Depth - testData6 > testData5)
                                            {
                                                Depth = testData5;
                                                lastDepthFlg = 1;
                                            }
                                            // After every pass, compensation is cancelled and the
                                            // tool rapids up to the rapid height, so the next pass
                                            // starts from a retracted position.
                                            file.WriteLine("G40");
                                            file.WriteLine("G00Z{0, 0:F3}", testData3);

                                        }

                                        // The next work pick decides whether the while loop
                                        // continues. p is cleared so the next polyline starts with
                                        // an empty record list.
                                        per = new classGetEnt("\n加工のポリラインを選択:").GetEnt;
                                        p.Clear();
                                    }
                                    // Committing keeps the colour changes made to the processed
                                    // work polylines.
                                    trNc.Commit();
                                }
                            }
                            // The next outline pick. A cancel or a non-polyline ends the outer
                            // loop, and the footer follows.
                            g = new classGetEnt("\nポリラインを選択:");
                        }

                        // The footer stops the spindle (M05), stops the coolant (M09) and ends the
                        // program (M30). It is reached only when the outline loop ends normally.
                        file.WriteLine("M05");
                        file.WriteLine("M09");
                        file.WriteLine("M30");
                        file.WriteLine("%");
                        file.Close();

                        // Sends REDO once the NC file has been closed.
                        using (ResultBuffer rb = new ResultBuffer())
                        {
                            rb.Add(new TypedValue((int)LispDataType.Text, "REDO"));
                            acedCmd(rb.ResbufObject);
                        }
                    }
                }
            }

            // Also reached when the file prompt status is not OK or the Job dialog is not
            // accepted. In every such case the two U tokens are sent, and each undoes the most
            // recent command.
            using (ResultBuffer rb = new ResultBuffer())
            {
                rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                acedCmd(rb.ResbufObject);
            }
            // Two blank lines set the closing command name and message apart in the command line.
            ed.WriteMessage("\n　");
            ed.WriteMessage("\n　");
            ed.WriteMessage("\nNC-POK3");
            ed.WriteMessage("\n終了します");

        }
    }
}
