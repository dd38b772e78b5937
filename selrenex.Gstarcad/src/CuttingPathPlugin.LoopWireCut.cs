/*
 * Builds a wire-cut NC program from one or more picked lightweight polylines and writes it to a
 * text file the user chooses, while marking the drawing with TEXT labels O, P, A, B and S sent
 * through acedCmd. An origin point O is picked first, and every X/Y end point in the program is
 * written relative to it. For each outline the user picks an approach point, a cutting direction
 * and a start point. The vertices are then turned into nine-field text records: a lead-in record
 * to vertex 0, followed by one record per segment holding end point, start point, and either line
 * markers or the arc centre, angle, radius and end angle. These records are parsed back nine at a
 * time and written as G01, G02 and G03 moves, with lines copied from user-picked head and tail
 * files around them. The file stays open across outlines: the header is written once, and M02 and
 * % are added after the user stops picking polylines.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using AcRx = GrxCAD.Runtime;
using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GrxCAD.EditorInput;
using GrxCAD.Geometry;
using Application = GrxCAD.ApplicationServices.Application;

namespace selrenex
{
    public partial class CuttingPathPlugin : Form1
    {
        /// <summary>
        /// Entry point of the NC-WED command. Prompts, drawing commands and NC output are
        /// interleaved in this one call, and any cancelled or out-of-range answer ends it with
        /// return, which skips the closing messages. Once the NC file is open, an early return
        /// disposes the StreamWriter through its using block. The lines written so far stay in the
        /// file, and the M02 and % trailer is not added.
        /// </summary>
        [AcRx.CommandMethod("NC-WED")]

        public void GenerateLoopWireCut()
        {
            Form5 form = new Form5();
            // form6 receives the chosen NC file path and is shown only when that file already
            // exists.
            Form6 form6 = new Form6();

            // These locals live for the whole command, so the origin OP, the tool-offset choice,
            // headerWritten, the running counters count and lineTotal, the field index fieldNo and
            // the wrap-around point ox1/oy1 carry over from one outline to the next in the while
            // loop. testData1 to testData8 and testDataC hold the nine fields of the record
            // currently being parsed, and K holds the direction of the current outline.
            double testData1 = 0, testData2 = 0, testData3 = 0, testData4 = 0, testData5 = 0, testData6 = 0, testData7 = 0, testData8 = 0, testDataC = 0, startPointX = 0, startPointY = 0, pointBX = 0, pointBY = 0;
            int           fieldNo = 0, SS = 0, headerWritten = 0, toolRadio1 = 0, i2 = 0, i3 = 0;
            Point2d       p1;
            double        startX = 0, startY = 0, polylineZ = 0;
            double        startX1 = 0, startY1 = 0, AX = 0, BX = 0, ox1 = 0, oy1 = 0;
            // Wire_Y tells whether the current outline has already had its first straight move; it
            // is set back to 0 for each outline just before its moves are written.
            int           i = 0, count = 0, lineTotal = 0, K = 0, Wire_Y = 1;
            // db and db1 both come from the active document, so the transactions tr and tr2 below
            // work on the same database.
            Editor        ed        = Application.DocumentManager.MdiActiveDocument.Editor;
            Database      db        = Application.DocumentManager.MdiActiveDocument.Database;
            Database      db1       = Application.DocumentManager.MdiActiveDocument.Database;
            Point3d OP;
            List<string> lst1 = new List<string>();
            List<string> lst2 = new List<string>();
            #region 体験版の期限を取る
            // N stays 0 unless the current year and month equal one of the two fixed pairs tested
            // below. With N at 0 the whole command is skipped and only the message box in the
            // final else is shown.
            System.DateTime now = System.DateTime.Now;
            int             Y   = now.Year;
            int             M   = now.Month;
            int             N   = 0;
            if (Y == 2025 && M == 1 && N == 0)
            {
                N = 1;
            }

            if (Y == 2025 && M == 2 && N == 0)
            {
                N = 1;
            }
            #endregion

            if (N == 1)
            {
                // This first transaction only frames the origin prompt and the label command; it
                // is committed only when a point was picked.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ed.WriteMessage("\nループ形状のワイヤカット加工プログラム");

                    PromptPointOptions  ppo1 = new PromptPointOptions("\n原点ポイント: ");
                    PromptPointResult   ppr1 = ed.GetPoint(ppo1);
                    if (ppr1.Status == PromptStatus.OK)
                    {
                        // The format "{0, 0:F3}" uses an alignment of 0 and three decimals, so a
                        // pick at 12.5,3,0 is echoed as X12.500Y3.000Z0.000.
                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", ppr1.Value.X, ppr1.Value.Y, ppr1.Value.Z);
                        using (ResultBuffer rb = new ResultBuffer())
                        {
                            // The sequence first sets OSNAP to none, so the point handed to TEXT
                            // is used as given instead of being moved by running object snaps. It
                            // then runs TEXT at the picked point with height 5, rotation 0 and the
                            // string O.
                            rb.Add(new TypedValue((int)LispDataType.Text, "osnap"));
                            rb.Add(new TypedValue((int)LispDataType.Text, "none"));
                            rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                            rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ppr1.Value.X, ppr1.Value.Y)));
                            rb.Add(new TypedValue((int)LispDataType.Double, 5));
                            rb.Add(new TypedValue((int)LispDataType.Double, 0));
                            rb.Add(new TypedValue((int)LispDataType.Text, "O"));

                            acedCmd(rb.ResbufObject);
                        }

                        // OP is subtracted from every X and Y end point written to the NC file, so
                        // the picked point becomes 0,0 of the program.
                        OP = new Point3d(ppr1.Value.X, ppr1.Value.Y, ppr1.Value.Z);

                        tr.Commit();
                    }
                    else
                    {
                        // A cancelled or otherwise non-OK origin pick prints the status and ends
                        // the command before any file is chosen.
                        ed.WriteMessage("\nステータス {0}", ppr1.Status);
                        return;
                    }
                }

                ed.SelectImplied();

                // Only the name is taken from this result. The file is opened later by
                // StreamWriter, which creates it or replaces its contents.
                PromptFileNameResult ncFileResult = ed.GetFileNameForOpen("NCデータ作成ファイルを記入");
                ed.WriteMessage("\nﾌｧｲﾙ名： {0}", ncFileResult.StringResult);
                form6.testData111 = ncFileResult.StringResult;
                // When the chosen file already exists, Form6 is shown modally. Cancel stops the
                // command before the file is opened, and any other dialog result continues.
                if (File.Exists(ncFileResult.StringResult))
                {
                    DialogResult dialogResult = Application.ShowModalDialog(form6);
                    if (dialogResult == DialogResult.Cancel)
                    {
                        ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                        return;
                    }
                }

                // A non-OK file prompt skips all generation but still reaches the closing messages
                // at the end.
                if (ncFileResult.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", ncFileResult.StringResult);

                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // The answer is read as a double and picks the compensation code put on
                        // each outline's first straight move: 0 gives G40, 1 gives G41 and 2 gives
                        // G42.
                        PromptDoubleOptions toolRadioOp = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                        PromptDoubleResult  toolRadio   = ed.GetDouble(toolRadioOp);
                        if (toolRadio.Status == PromptStatus.OK)
                        {
                            ed.WriteMessage("\n工具径補正は{0}", toolRadio.Value);
                            // The cast truncates toward zero, so 1.9 becomes 1 and 2.5 becomes 2.
                            // Only answers that truncate to 0, 1 or 2 pass the range test.
                            toolRadio1 = (int)toolRadio.Value;
                            if (toolRadio1 < 0 || toolRadio1 > 2)
                            {
                                ed.WriteMessage("\n入力値が範囲外です、中断します");
                                return;
                            }
                        }
                        else
                        {
                            ed.WriteMessage("\nステータス {0}", toolRadio.Status);
                            return;
                        }

                        PromptDoubleOptions wireRemovOp = new PromptDoubleOptions("\nﾜｲﾔ結線< なし--0, あり--1>:");
                    }

                    // The allowed class is matched exactly, so only Polyline entities can be
                    // picked; the DXF name check below further requires LWPOLYLINE for the first
                    // pick.
                    PromptEntityOptions opt2 = new PromptEntityOptions("\nポリラインを選択:");
                    opt2.SetRejectMessage("\nポリラインではありません");
                    opt2.AddAllowedClass(typeof(Polyline), true);
                    PromptEntityResult res2 = ed.GetEntity(opt2);
                    if (res2.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", res2.Status);
                        return;
                    }

                    // The writer stays open for every outline picked in the loop, so the header,
                    // each outline's moves and the final trailer all go into this one file.
                    using (StreamWriter file = new System.IO.StreamWriter(ncFileResult.StringResult))
                    {
                        ed.WriteMessage("\n図形は: {0}", res2.ObjectId.ObjectClass.DxfName);

                        // Only the first pick is checked here. Later picks are checked by the
                        // while condition, where any other entity type simply ends the loop and
                        // lets the trailer be written.
                        if (res2.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                        { ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します"); return; }
                        else
                        {
                            // The loop repeats while the user keeps picking lightweight polylines.
                            // Picking anything else, or cancelling the pick, ends the loop, and the
                            // trailer M02 and % is written.
                            while (res2.Status == PromptStatus.OK && res2.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                            {
                                // Each outline is handled in two transactions. This one reads the
                                // outline, runs the vertex pass that finds A, B and the elevation,
                                // and places those labels. tr2 below asks for direction and start
                                // point, recolours the outline and writes its NC moves.
                                using (Transaction tr = db.TransactionManager.StartTransaction())
                                {
                                    // res2 is replaced by a new selection at the end of each
                                    // pass; an empty or cancelled pick has already ended the
                                    // loop in the while test.
                                    if (res2.Status != PromptStatus.OK)
                                    {
                                        return;
                                    }

                                    // The vertex pass below runs only when this cast gives a
                                    // Polyline.
                                    Polyline  pl = tr.GetObject((res2.ObjectId), OpenMode.ForRead) as Polyline;

                                    // The approach point P is used only by the drawing commands
                                    // that follow; it never appears in the NC file. Cancelling
                                    // here ends the command.
                                    PromptPointResult approchP = ed.GetPoint("\nアプローチポイントは：");
                                    if (approchP.Status != PromptStatus.OK)
                                    {
                                        return;
                                    }

                                    #region  画面を原点の位置する
                                    // The sequence sets a top view and draws a circle of radius
                                    // 0.04 at P. It zooms to that circle with zoom Object, Last,
                                    // then runs TRIM with the circle as cutting edge and a pick at
                                    // P. Finally it returns to the previous zoom and writes the
                                    // label P at height 5.
                                    using (ResultBuffer rb = new ResultBuffer())
                                    {
                                        rb.Add(new TypedValue((int)LispDataType.Text, "_view"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "_top"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "circle"));
                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(approchP.Value.X, approchP.Value.Y, approchP.Value.Z)));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 0.04));//半径
                                        rb.Add(new TypedValue((int)LispDataType.Text, "zoom"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "O"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "L"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "trim"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "L"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(approchP.Value.X, approchP.Value.Y, approchP.Value.Z)));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ""));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "zoom"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "P"));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(approchP.Value.X, approchP.Value.Y, approchP.Value.Z)));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                        rb.Add(new TypedValue((int)LispDataType.Text, "P"));
                                        acedCmd(rb.ResbufObject);
                                    }
                                    #endregion
                                    // i3 is cleared for each outline so that its vertex 0 sets
                                    // point A, point B and the elevation polylineZ.
                                    i3 = 0;

                                    if (pl != null)
                                    {
                                        // Point A, point B and polylineZ come from this pass. lst1
                                        // is cleared in tr2 before the records that reach the NC
                                        // file are built by the second pass.
                                        for (i = 0; i <= pl.NumberOfVertices - 1; i++) //i ← 番号
                                        {

                                            if (i3 == 0)
                                            {
                                                // Vertex 0 becomes point A and the start of the
                                                // approach move. Its Z is kept in polylineZ so that all
                                                // labels sit at the outline's elevation.
                                                startX = pl.GetPoint3dAt(i).X;
                                                startY = pl.GetPoint3dAt(i).Y;
                                                polylineZ = pl.GetPoint3dAt(i).Z;
                                                // Point B is vertex 2, or the last vertex when the
                                                // outline has only two.
                                                pointBX = pl.GetPoint3dAt(System.Math.Min(i + 2, pl.NumberOfVertices - 1)).X;
                                                pointBY = pl.GetPoint3dAt(System.Math.Min(i + 2, pl.NumberOfVertices - 1)).Y;
                                                i3 = 1;
                                            }

                                            pl.GetSegmentType(i);
                                            // approach is true only while i2 is 0, which is the
                                            // first vertex visited after i2 was last cleared. That
                                            // step stores its vertex in ox1/oy1 as the point where
                                            // the loop closes.
                                            bool          approach = i2 == 0;
                                            // Each segment is asked for its arc form. A result
                                            // with radius 1 and centre 0,0 is recorded as a
                                            // straight line, and every other result as an arc with
                                            // that centre and radius.
                                            CircularArc3d arc      = pl.GetArcSegmentAt(i);
                                            Point2d       ptS      = new Point2d(arc.Center.X, arc.Center.Y);
                                            Point2d       ptRef;
                                            Vector2d      vX1, vX2, v3;
                                            // ptRef is the segment's start. On the approach step
                                            // it is the vertex itself. Otherwise it is
                                            // startX1/startY1, which the previous step set to the
                                            // vertex after its own, and so normally equals vertex
                                            // i.
                                            if (approach)
                                            {
                                                ptRef = new Point2d(pl.GetPoint3dAt(i).X, pl.GetPoint3dAt(i).Y);
                                            }
                                            else
                                            {
                                                ptRef = new Point2d(startX1, startY1);
                                            }
                                            // vX1, from the arc centre toward the point
                                            // Polar2Points returns for angle argument 0 and
                                            // distance 10, is the fixed reference direction that
                                            // AX and BX are measured from.
                                            p1         = Polar2Points(ptS, 0, 10);
                                            vX1        = ptS.GetVectorTo(p1);
                                            vX2        = ptS.GetVectorTo(ptRef);
                                            v3         = vX2;
                                            // On the last vertex the end vector points at ox1/oy1,
                                            // so the final segment closes back to the first
                                            // recorded vertex, since there is no vertex i+1.
                                            if (i == pl.NumberOfVertices - 1)
                                            {
                                                v3   = ptS.GetVectorTo(new Point2d(ox1, oy1));
                                            }
                                            else
                                            {
                                                v3   = ptS.GetVectorTo(new Point2d(pl.GetPoint3dAt(i + 1).X, pl.GetPoint3dAt(i + 1).Y));
                                            }
                                            // GetAngleTo gives the unsigned angle between two
                                            // vectors, from 0 to π, so on its own it cannot tell
                                            // whether the start point lies above or below the
                                            // centre.
                                            AX = vX1.GetAngleTo(vX2); //始角度
                                            BX = vX1.GetAngleTo(v3);  //終角度

                                            // AY1 is the start point's height above the arc
                                            // centre; its sign picks the half of the circle the
                                            // start angle lies in.
                                            double AY1 = ptRef.Y - arc.Center.Y;

                                            // A start point level with or below the centre has its
                                            // angle mirrored, with 6.28318 standing for 2π. For
                                            // example, a raw AX of 1.0 becomes 5.28318, so AX
                                            // covers the full turn instead of only 0 to π.
                                            if (AY1 <= 0)
                                            {
                                                AX = 6.28318 - AX;
                                                BX = 6.28318 - BX;
                                            }

                                            if (AY1 > 0 && AX > 3.14159)
                                            {
                                                AX = 6.28318 - AX;
                                                BX = 6.28318 - BX;
                                            }
                                            Point2d p9;
                                            p9 = Polar2Points(ptS, AX + arc.EndAngle, arc.Radius);

                                            // Same nine-field layout as the records built in tr2:
                                            // end point, start point, then the 9999.999 pair and a
                                            // three-value marker for a line. The angles here are
                                            // written with three decimals.
                                            if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                            {
                                                if (i == pl.NumberOfVertices - 1)
                                                {
                                                    lst1.Add(ox1.ToString("0.000"));
                                                    lst1.Add(oy1.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    lst1.Add(pl.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    lst1.Add(pl.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }
                                                lst1.Add(pl.GetPoint3dAt(i).X.ToString("0.000"));
                                                lst1.Add(pl.GetPoint3dAt(i).Y.ToString("0.000"));
                                                lst1.Add("9999.999");
                                                lst1.Add("9999.999");
                                                if (i == pl.NumberOfVertices - 1)
                                                {
                                                    lst1.Add("0.001");
                                                    lst1.Add("0.001");
                                                    lst1.Add("0.001");
                                                }
                                                else
                                                {
                                                    lst1.Add("0.000");
                                                    lst1.Add("0.000");
                                                    lst1.Add("0.000");
                                                }
                                            }
                                            else
                                            {
                                                if (i == pl.NumberOfVertices - 1)
                                                {
                                                    lst1.Add(ox1.ToString("0.000"));
                                                    lst1.Add(oy1.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    lst1.Add(pl.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                    lst1.Add(pl.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                }
                                                lst1.Add(pl.GetPoint3dAt(i).X.ToString("0.000"));
                                                lst1.Add(pl.GetPoint3dAt(i).Y.ToString("0.000"));
                                                lst1.Add(arc.Center.X.ToString("0.000"));
                                                lst1.Add(arc.Center.Y.ToString("0.000"));
                                                lst1.Add(AX.ToString("0.000"));
                                                lst1.Add(arc.Radius.ToString("0.000"));
                                                lst1.Add(arc.EndAngle.ToString("0.000"));
                                            }

                                            // Only the approach step records its vertex as the
                                            // closing point ox1/oy1 and advances i2, so later
                                            // steps take their start from startX1/startY1.
                                            if (approach)
                                            {
                                                ox1 = pl.GetPoint3dAt(i).X;
                                                oy1 = pl.GetPoint3dAt(i).Y;
                                                i2++;
                                            }

                                            // startX1/startY1 hand the next vertex to the next
                                            // step as its ptRef. On the last vertex they stay on
                                            // that vertex.
                                            if (i != pl.NumberOfVertices - 1)
                                            {
                                                startX1 = pl.GetPoint3dAt(i + 1).X;
                                                startY1 = pl.GetPoint3dAt(i + 1).Y;
                                            }
                                            else
                                            {
                                                startX1 = pl.GetPoint3dAt(i).X;
                                                startY1 = pl.GetPoint3dAt(i).Y;
                                            }
                                        }
                                        SS = 0;

                                        //テキストの書き出し
                                        using (ResultBuffer rb = new ResultBuffer())
                                        {
                                            // Two TEXT commands in one sequence label vertex 0 as
                                            // A and point B, both at height 5, rotation 0 and the
                                            // outline's elevation.
                                            rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(startX, startY, polylineZ)));
                                            rb.Add(new TypedValue((int)LispDataType.Double, 5)); //高さ
                                            rb.Add(new TypedValue((int)LispDataType.Double, 0)); //回転角度
                                            rb.Add(new TypedValue((int)LispDataType.Text, "A"));

                                            rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(pointBX, pointBY, polylineZ)));
                                            rb.Add(new TypedValue((int)LispDataType.Double, (5))); //高さ
                                            rb.Add(new TypedValue((int)LispDataType.Double, 0)); //回転角度
                                            rb.Add(new TypedValue((int)LispDataType.Text, "B"));
                                            acedCmd(rb.ResbufObject);
                                        }
                                        // tr is committed before tr2 starts, so the two
                                        // transactions on this outline never overlap.
                                        tr.Commit();
                                    }

                                    // tr2 covers the rest of this outline: the direction and start
                                    // prompts, the recolouring, the NC output and the pick of the
                                    // next outline.
                                    using (Transaction tr2 = db1.TransactionManager.StartTransaction())
                                    {

                                        // Direction 1 walks A to B in vertex order. Direction 2
                                        // writes the same records reversed. Any other number ends
                                        // the command.
                                        PromptDoubleOptions directionOptions = new PromptDoubleOptions("\nｽﾀｰﾄはP点, 加工方向は < (A→B)--1 or (B→A)--2 >:");
                                        PromptDoubleResult  directionResult     = ed.GetDouble(directionOptions);
                                        if (directionResult.Status == PromptStatus.OK)
                                        {
                                            // K is the truncated answer, so 1.5 gives 1. Only 1
                                            // and 2 continue, and a cancel prints the status and
                                            // ends the command.
                                            K = (int)directionResult.Value;
                                            ed.WriteMessage("\n加工方向は {0} です", directionResult.Value);
                                            if (K != 1 && K != 2)
                                            {
                                                ed.WriteMessage("\n入力値が範囲外です、中断します");
                                                return;
                                            }
                                            using (ResultBuffer rb = new ResultBuffer())//P点を選ぶ
                                            {
                                                // After a valid direction, a single U command is
                                                // sent through acedCmd. It undoes the most recent
                                                // operation in the drawing before the start point is
                                                // asked for.
                                                rb.Add(new TypedValue((int)LispDataType.Text, "U"));
                                                acedCmd(rb.ResbufObject);
                                            }
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\nステータス {0}", directionResult.Status);
                                            return;
                                        }

                                        // Start point S. The rapid G00 for this outline goes
                                        // there, and the lead-in record then cuts from there to
                                        // vertex 0 with the chosen compensation code.
                                        PromptPointOptions ppo = new PromptPointOptions("\nスタートポイントは: ");
                                        PromptPointResult ppr = ed.GetPoint(ppo);
                                        if (ppr.Status == PromptStatus.OK)
                                        {
                                            ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}",  ppr.Value.X, ppr.Value.Y);
                                            startPointX  = ppr.Value.X; startPointY = ppr.Value.Y;
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\nステータス {0}", ppr.Status);
                                            return;
                                        }

                                        // S is labelled at the outline's elevation polylineZ
                                        // rather than at the picked Z.
                                        using (ResultBuffer rb = new ResultBuffer())//スタートポイントから始める
                                        {
                                            rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(ppr.Value.X, ppr.Value.Y, polylineZ)));
                                            rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                            rb.Add(new TypedValue((int)LispDataType.Double, 0)); //回転角度
                                            rb.Add(new TypedValue((int)LispDataType.Text, "S"));

                                            acedCmd(rb.ResbufObject);
                                        }

                                        // lst1 is emptied and i2 reset, so the second pass starts
                                        // fresh. With i2 at 0, its vertex 0 is the approach step
                                        // and sets ox1/oy1 for this outline.
                                        lst1.Clear();
                                        i3 = 0;
                                        i2 = 0;

                                        // The outline is reopened in tr2 by the same ObjectId.
                                        // UpgradeOpen is needed because ColorIndex can only be set
                                        // on an object open for write. The change to colour 3 is
                                        // saved when tr2 commits.
                                        pl = tr2.GetObject(res2.ObjectId, OpenMode.ForRead) as Polyline;
                                        pl.UpgradeOpen();
                                        pl.ColorIndex = 3;
                                        pl.DowngradeOpen();

                                        if (res2.Status == PromptStatus.OK)
                                        {
                                            // Lead-in record for direction 1. Its end and start
                                            // fields both hold vertex 0, because startX/startY
                                            // were set from vertex 0 in the first pass. It carries
                                            // the line marker and three 0.000. Once parsed it
                                            // becomes the outline's first G01, from S to A, with
                                            // G40, G41 or G42 in front.
                                            if (K == 1.0)
                                            {
                                                lst2.Add(pl.GetPoint3dAt(0).X.ToString("0.000"));
                                                lst2.Add(pl.GetPoint3dAt(0).Y.ToString("0.000"));
                                                lst2.Add(startX.ToString("0.000"));
                                                lst2.Add(startY.ToString("0.000"));
                                                lst2.Add("9999.999");
                                                lst2.Add("9999.999");
                                                lst2.Add("0.000");
                                                lst2.Add("0.000");
                                                lst2.Add("0.000");
                                            }
                                            else
                                            {
                                                // The direction-2 lead-in is the direction-1 record
                                                // in reverse field order, so the parser can read
                                                // every record of the list with the same reversed
                                                // field mapping.
                                                lst2.Add("0.000");
                                                lst2.Add("0.000");
                                                lst2.Add("0.000");
                                                lst2.Add("9999.999");
                                                lst2.Add("9999.999");
                                                lst2.Add(pl.GetPoint3dAt(0).Y.ToString("0.000"));
                                                lst2.Add(pl.GetPoint3dAt(0).X.ToString("0.000"));
                                                lst2.Add(startY.ToString("0.000"));
                                                lst2.Add(startX.ToString("0.000"));
                                            }
                                            // The lead-in enters lst1 before the segments, so the
                                            // reversal for direction 2 never moves it and it
                                            // always stays the first record.
                                            lst1.AddRange(lst2);
                                            lst2.Clear();

                                            // The second pass builds one nine-field record per
                                            // vertex in lst2, using the same start-point and angle
                                            // steps as the first pass. These records are the ones
                                            // written to the NC file.
                                            for (int i1 = 0; i1 <= pl.NumberOfVertices - 1; i1++)
                                            {
                                                pl.GetSegmentType(i1);
                                                // i2 was reset just before this pass, so i1 0 is the
                                                // approach step, and ox1/oy1 become this outline's
                                                // vertex 0.
                                                bool          approach = i2 == 0;
                                                CircularArc3d arc      = pl.GetArcSegmentAt(i1);
                                                Point2d       ptS      = new Point2d(arc.Center.X, arc.Center.Y);
                                                Point2d       ptRef;
                                                Vector2d      v2a, v2b, v3;
                                                if (approach)
                                                {
                                                    ptRef = new Point2d(pl.GetPoint3dAt(i1).X, pl.GetPoint3dAt(i1).Y);
                                                }
                                                else
                                                {
                                                    ptRef = new Point2d(startX1, startY1);
                                                }
                                                p1         = Polar2Points(ptS, 0, 10);
                                                v2a        = ptS.GetVectorTo(p1);
                                                v2b        = ptS.GetVectorTo(ptRef);
                                                v3         = v2b;
                                                if (i1 == pl.NumberOfVertices - 1)
                                                {
                                                    v3  = ptS.GetVectorTo(new Point2d(ox1, oy1));
                                                }
                                                else
                                                {
                                                    v3  = ptS.GetVectorTo(new Point2d(pl.GetPoint3dAt(i1 + 1).X, pl.GetPoint3dAt(i1 + 1).Y));
                                                }
                                                AX  = v2a.GetAngleTo(v2b);//始角度
                                                BX  = v2a.GetAngleTo(v3);
                                                // AX is corrected for the half of the circle in the
                                                // same way as in the first pass; the value written
                                                // to the record is the corrected one.
                                                double AY1 = ptRef.Y - arc.Center.Y;

                                                if (AY1 <= 0)
                                                {
                                                    AX = 6.28318 - AX;
                                                    BX = 6.28318 - BX;
                                                }

                                                if (AY1 > 0 && AX > 3.14159)
                                                {
                                                    AX = 6.28318 - AX;
                                                    BX = 6.28318 - BX;
                                                }
                                                Point2d p9;
                                                p9 = Polar2Points(ptS, AX + arc.EndAngle, arc.Radius);

                                                // Line record, nine fields: end point (next vertex,
                                                // or ox1/oy1 for the last vertex), start point
                                                // (vertex i1), 9999.999 twice as the line marker,
                                                // then three 0.000, or three 0.001 on the last
                                                // vertex. For an all-straight square 0,0 10,0 10,10
                                                // 0,10, the last record is 0.000 0.000 0.000 10.000
                                                // 9999.999 9999.999 0.001 0.001 0.001.
                                                if (arc.Radius == 1 && arc.Center.X == 0 && arc.Center.Y == 0)
                                                {
                                                    if (i1 == pl.NumberOfVertices - 1)
                                                    {
                                                        lst2.Add(ox1.ToString("0.000"));
                                                        lst2.Add(oy1.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        lst2.Add(pl.GetPoint3dAt(i1 + 1).X.ToString("0.000"));
                                                        lst2.Add(pl.GetPoint3dAt(i1 + 1).Y.ToString("0.000"));
                                                    }
                                                    lst2.Add(pl.GetPoint3dAt(i1).X.ToString("0.000"));
                                                    lst2.Add(pl.GetPoint3dAt(i1).Y.ToString("0.000"));
                                                    lst2.Add("9999.999");
                                                    lst2.Add("9999.999");
                                                    if (i1 == pl.NumberOfVertices - 1)
                                                    {
                                                        lst2.Add("0.001");
                                                        lst2.Add("0.001");
                                                        lst2.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        lst2.Add("0.000");
                                                        lst2.Add("0.000");
                                                        lst2.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    if (i1 == pl.NumberOfVertices - 1)
                                                    {
                                                        lst2.Add(ox1.ToString("0.000"));
                                                        lst2.Add(oy1.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        lst2.Add(pl.GetPoint3dAt(i1 + 1).X.ToString("0.000"));
                                                        lst2.Add(pl.GetPoint3dAt(i1 + 1).Y.ToString("0.000"));
                                                    }
                                                    lst2.Add(pl.GetPoint3dAt(i1).X.ToString("0.000"));
                                                    lst2.Add(pl.GetPoint3dAt(i1).Y.ToString("0.000"));
                                                    lst2.Add(arc.Center.X.ToString("0.000"));
                                                    lst2.Add(arc.Center.Y.ToString("0.000"));
                                                    lst2.Add(AX.ToString("0.000000"));
                                                    lst2.Add(arc.Radius.ToString("0.000"));
                                                    lst2.Add(arc.EndAngle.ToString("0.000000"));
                                                }

                                                if (approach)
                                                {
                                                    ox1 = pl.GetPoint3dAt(i1).X;
                                                    oy1 = pl.GetPoint3dAt(i1).Y;
                                                    i2++;
                                                }

                                                // The next vertex is handed on as the following
                                                // step's start point; the last vertex keeps its own.
                                                if (i1 != pl.NumberOfVertices - 1)
                                                {
                                                    startX1 = pl.GetPoint3dAt(i1 + 1).X;
                                                    startY1 = pl.GetPoint3dAt(i1 + 1).Y;
                                                }
                                                else
                                                {
                                                    startX1 = pl.GetPoint3dAt(i1).X;
                                                    startY1 = pl.GetPoint3dAt(i1).Y;
                                                }
                                                startX = pl.GetPoint3dAt(i1).X;
                                                startY = pl.GetPoint3dAt(i1).Y;
                                            }
                                            SS = 0;
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\nポリラインではありません"); return;
                                        }
                                        // For direction 2 the segment list is reversed element by
                                        // element. The segments come in reverse order, and each
                                        // record's nine fields are reversed too, so "nx ny sx sy
                                        // cx cy a r e" becomes "e r a cy cx sy sx ny nx".
                                        if (K == 2)
                                        {
                                            lst2.Reverse();
                                        }
                                        // lst1 now holds the lead-in plus the segment records and
                                        // is copied into lst2, which the writer below walks.
                                        lst1.AddRange(lst2);
                                        lst2.Clear();
                                        SS = 0;
                                        lst2.Clear();
                                        lst2.AddRange(lst1);
                                        // lineTotal adds the number of fields in this outline's
                                        // list. Neither it nor count is ever reset, so across
                                        // outlines they stay in step, and lineTotal minus 9 equal
                                        // to count still lands on this outline's second-to-last
                                        // record.
                                        foreach (string line in lst2)
                                        {
                                            lineTotal++;
                                        }

                                        // Program header, written only before the first outline:
                                        // %, G90 for absolute coordinates, G92X0.Y0. to set the
                                        // current position as 0,0, then a rapid to 0,0.
                                        if (headerWritten == 0)
                                        {
                                            file.WriteLine("%");
                                            file.WriteLine("G90");
                                            file.WriteLine("G92X0.Y0.");
                                            file.WriteLine("G00X0.Y0.");
                                            headerWritten = 1;
                                        }

                                        // Rapid move to S in program coordinates. With O at 100,50
                                        // and S at 120,40, the line reads G00X20.000Y-10.000.
                                        file.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}", startPointX - OP.X, startPointY - OP.Y);

                                        #region  ﾜｲﾔｶｯﾄ先頭条件ファイルの呼び出し

                                        ed.WriteMessage("\nﾜｲﾔｶｯﾄ先頭条件を選択");
                                        // Head-condition file. If one is picked and exists, its
                                        // lines are copied unchanged after the rapid move and
                                        // before the cutting moves. A picked file that does not
                                        // exist adds nothing, and a cancel only prints the status.
                                        PromptFileNameResult headFileResult = ed.GetFileNameForOpen("ﾜｲﾔｶｯﾄ先頭条件を選択");

                                        if (headFileResult.Status == PromptStatus.OK)
                                        {

                                            if (File.Exists(headFileResult.StringResult))
                                            {
                                                using (StreamReader sr = new StreamReader(headFileResult.StringResult))
                                                {
                                                    string line;

                                                    // テキスト末尾まで一行づつ処理
                                                    while ((line = sr.ReadLine()) != null)
                                                    {
                                                        file.WriteLine(line);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\nステータス {0}", headFileResult.Status);
                                        }
                                        #endregion
                                        {
                                            #region  ループ処理
                                            PromptDoubleOptions loopOptions = new PromptDoubleOptions("\nループ処理< Yes--１, No--2 >:");
                                            int yesno;
                                            yesno = 1;
                                            #endregion
                                            startX1 = 999;
                                            startY1 = 999;
                                            // With Wire_Y at 0, the first straight move of this
                                            // outline carries G40, G41 or G42. That move sets
                                            // Wire_Y to 1, so later straight moves are plain G01.
                                            // Arc moves neither carry the code nor change Wire_Y.
                                            Wire_Y = 0;

                                            #region 送り速度変更
                                            if (yesno == 2)
                                            {
                                                SS = 0;
                                            }

                                            if (yesno == 1)
                                            {
                                                if (SS == 1)
                                                {
                                                    SS = 2;
                                                }

                                                if (SS == 3)
                                                {
                                                    SS = 2;
                                                }
                                            }
                                            #endregion

                                            #region  本体データ
                                            ed.WriteMessage("\nNCデータ作成中です。お待ちください。");
                                            // Each string is one field. fieldNo cycles from 0 to
                                            // 8, so nine strings make one record, and its moves
                                            // are written when the ninth arrives. Every record has
                                            // nine fields, so fieldNo is back at 0 after each
                                            // outline.
                                            foreach (string line in lst2)
                                            {
                                                // count grows by one per field and is never reset,
                                                // which is what the M01 test against lineTotal
                                                // relies on.
                                                count++;
                                                if (fieldNo == 0)
                                                {
                                                    // Direction 1 fills testData1 to testData8 and
                                                    // testDataC in field order. Direction 2 fills them
                                                    // in the opposite order, which undoes the reversal
                                                    // of each record. Both end with the end point in
                                                    // 1/2, the start in 3/4, the centre or marker in
                                                    // 5/6, and angle, radius and end angle in 7, 8 and
                                                    // C.
                                                    if (K == 1.0)
                                                    {
                                                        testData1 = double.Parse(line);
                                                    }
                                                    else
                                                    {
                                                        testDataC = double.Parse(line);
                                                    }
                                                    fieldNo = 1;
                                                }
                                                else if (fieldNo == 1)
                                                {
                                                    if (K == 1.0)
                                                    {
                                                        testData2 = double.Parse(line);
                                                    }
                                                    else
                                                    {
                                                        testData8 = double.Parse(line);
                                                    }
                                                    fieldNo = 2;
                                                }
                                                else if (fieldNo == 2)
                                                {
                                                    if (K == 1.0)
                                                    {
                                                        testData3 = double.Parse(line);
                                                    }
                                                    else
                                                    {
                                                        testData7 = double.Parse(line);
                                                    }
                                                    fieldNo = 3;
                                                }
                                                else if (fieldNo == 3)
                                                {
                                                    if (K == 1.0)
                                                    {
                                                        testData4 = double.Parse(line);
                                                    }
                                                    else
                                                    {
                                                        testData6 = double.Parse(line);
                                                    }
                                                    fieldNo = 4;
                                                }
                                                else if (fieldNo == 4)
                                                {
                                                    // The middle field is the same in a record and in
                                                    // its reverse, so both directions store it in
                                                    // testData5.
                                                    testData5 = double.Parse(line);
                                                    fieldNo = 5;
                                                }
                                                else if (fieldNo == 5)
                                                {
                                                    if (K == 1.0)
                                                    {
                                                        testData6 = double.Parse(line);
                                                    }
                                                    else
                                                    {
                                                        testData4 = double.Parse(line);
                                                    }
                                                    fieldNo = 6;
                                                }
                                                else if (fieldNo == 6)
                                                {
                                                    if (K == 1.0)
                                                    {
                                                        testData7 = double.Parse(line);
                                                    }
                                                    else
                                                    {
                                                        testData3 = double.Parse(line);
                                                    }
                                                    fieldNo = 7;
                                                }
                                                else if (fieldNo == 7)
                                                {
                                                    if (K == 1.0)
                                                    {
                                                        testData8 = double.Parse(line);
                                                    }
                                                    else
                                                    {
                                                        testData2 = double.Parse(line);
                                                    }
                                                    fieldNo = 8;
                                                }
                                                else if (fieldNo == 8)
                                                {
                                                    if (K == 1.0)
                                                    {
                                                        testDataC = double.Parse(line);
                                                    }
                                                    else
                                                    {
                                                        testData1 = double.Parse(line);
                                                    }
                                                    // The ninth field completes the record; the code
                                                    // below turns it into one or two NC lines.
                                                    fieldNo = 0;
                                                    if (yesno == 1)
                                                    {
                                                        if (SS == 2)
                                                        {
                                                            SS = 3;
                                                        }
                                                    }

                                                    // For direction 2, end and start are swapped, so
                                                    // each move goes to the segment's original start
                                                    // vertex and the outline is cut backwards. For a
                                                    // record from 0,0 to 10,0, direction 1 moves to 10,0
                                                    // and direction 2 moves to 0,0.
                                                    if (K == 2)
                                                    {
                                                        startX1 = testData3;
                                                        startY1 = testData4;
                                                        testData3 = testData1;
                                                        testData4 = testData2;
                                                        testData1 = startX1;
                                                        testData2 = startY1;
                                                    }
                                                    else
                                                    {
                                                        startX1 = testData1;
                                                        startY1 = testData2;
                                                    }
                                                    // M01 is written just before the move of the
                                                    // outline's second-to-last record. With five records
                                                    // (45 fields) in the first outline, it is written
                                                    // when count reaches 36.
                                                    if (lineTotal - 9 == count)
                                                    {

                                                        file.WriteLine("M01");
                                                    }
                                                    // 9999.999 in both centre fields marks a straight
                                                    // move; any other values are taken as an arc centre.
                                                    if (testData5 == 9999.999 && testData6 == 9999.999)
                                                    {
                                                        // The 0.001 triple marks the outline's closing line.
                                                        if (testData7 == 0.001 && testData8 == 0.001 && testDataC == 0.001)
                                                        {
                                                            // For direction 1 the closing line is the outline's
                                                            // last record, and it is written as one G01 to
                                                            // testData1/2, which holds the outline's vertex 0.
                                                            if (K == 1.0)
                                                            {
                                                                // For direction 1 the closing line is written
                                                                // wherever it ends, also at drawing 0,0.
                                                                if (yesno == 1)
                                                                {
                                                                    // Once this outline has had its first straight move,
                                                                    // further straight moves are written without a
                                                                    // compensation code.
                                                                    if (Wire_Y == 1)
                                                                    {
                                                                        file.WriteLine("G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                    }
                                                                    else
                                                                    {
                                                                        // The tool-offset value is 0, 1 or 2 here, so one of
                                                                        // these tests writes the move.
                                                                        if (toolRadio1 == 0)
                                                                        {
                                                                            file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                        }
                                                                        if (toolRadio1 == 1)
                                                                        {
                                                                            file.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                        }
                                                                        if (toolRadio1 == 2)
                                                                        {
                                                                            file.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                        }
                                                                        Wire_Y = 1;
                                                                    }
                                                                }
                                                            }
                                                            else if (testData1 == 0 && testData2 == 0)
                                                            {
                                                                if (Wire_Y == 1)
                                                                {
                                                                    file.WriteLine("G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                }
                                                                else
                                                                {
                                                                    if (toolRadio1 == 0)
                                                                    {
                                                                        file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                    }
                                                                    if (toolRadio1 == 1)
                                                                    {
                                                                        file.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                    }
                                                                    if (toolRadio1 == 2)
                                                                    {
                                                                        file.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                    }
                                                                    Wire_Y = 1;
                                                                }
                                                            }
                                                            else if (yesno == 2)
                                                            {
                                                                if (Wire_Y == 1)
                                                                {
                                                                    file.WriteLine("G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                }
                                                                else
                                                                {
                                                                    if (toolRadio1 == 0)
                                                                    {
                                                                        file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                    }
                                                                    if (toolRadio1 == 1)
                                                                    {
                                                                        file.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                    }
                                                                    if (toolRadio1 == 2)
                                                                    {
                                                                        file.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                    }
                                                                    Wire_Y = 1;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Otherwise direction 2 writes the closing line as
                                                                // two moves. First comes a G01 to testData3/4, the
                                                                // outline's vertex 0, where the cut stands after the
                                                                // lead-in. Then a line holding only X and Y goes to
                                                                // testData1/2, the last vertex, relying on the modal
                                                                // G01.
                                                                if (Wire_Y == 1)
                                                                {
                                                                    file.WriteLine("G01X{0:0.000}Y{1:0.000}", (testData3 - OP.X), (testData4 - OP.Y));
                                                                }
                                                                else
                                                                {
                                                                    if (toolRadio1 == 0)
                                                                    {
                                                                        file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (testData3 - OP.X), (testData4 - OP.Y));
                                                                    }
                                                                    if (toolRadio1 == 1)
                                                                    {
                                                                        file.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (testData3 - OP.X), (testData4 - OP.Y));
                                                                    }
                                                                    if (toolRadio1 == 2)
                                                                    {
                                                                        file.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (testData3 - OP.X), (testData4 - OP.Y));
                                                                    }
                                                                    Wire_Y = 1;
                                                                }
                                                                file.WriteLine("X{0:0.000}Y{1:0.000}", testData1 - OP.X, testData2 - OP.Y);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Ordinary straight moves, including the lead-in, go
                                                            // to testData1/2. Only the first one in each outline
                                                            // gets the G40, G41 or G42 prefix.
                                                            if (Wire_Y == 1)
                                                            {
                                                                file.WriteLine("G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                            }
                                                            else
                                                            {
                                                                if (toolRadio1 == 0)
                                                                {
                                                                    file.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                }
                                                                if (toolRadio1 == 1)
                                                                {
                                                                    file.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                }
                                                                if (toolRadio1 == 2)
                                                                {
                                                                    file.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (testData1 - OP.X), (testData2 - OP.Y));
                                                                }
                                                                Wire_Y = 1;
                                                            }
                                                        }
                                                        startX1 = testData1;
                                                        startY1 = testData2;
                                                    }
                                                    else
                                                    {
                                                        // Arc move. po1 and po2 are built from the centre
                                                        // (testData5/6), the radius testData8, and the start
                                                        // angle testData7 plus or minus the end angle
                                                        // testDataC.
                                                        Point2d po1 = Polar2Points(new Point2d(testData5, testData6), testData7 + testDataC, testData8);
                                                        Point2d po2 = Polar2Points(new Point2d(testData5, testData6), testData7 - testDataC, testData8);
                                                        if (K == 1.0)
                                                        {
                                                            // Direction 1 checks the end point against po1. If
                                                            // it lies strictly within 0.1 in both X and Y, the
                                                            // arc is written as G03; otherwise it is G02. A gap
                                                            // of exactly 0.1 counts as outside.
                                                            if (testData1 > po1.X - 0.1 && testData1 < po1.X + 0.1 && testData2 > po1.Y - 0.1 && testData2 < po1.Y + 0.1)
                                                            {
                                                                file.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (testData1 - OP.X), (testData2 - OP.Y), (testData5 - testData3)
                                                                    , (testData6 - testData4));
                                                            }
                                                            else
                                                            {
                                                                file.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (testData1 - OP.X), (testData2 - OP.Y), (testData5 - testData3)
                                                                    , (testData6 - testData4));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Direction 2 tests the move's start point
                                                            // testData3/4 against po2 instead, because after the
                                                            // swap that start is the segment's original end
                                                            // vertex.
                                                            if (testData3 > po2.X - 0.1 && testData3 < po2.X + 0.1 && testData4 > po2.Y - 0.1 && testData4 < po2.Y + 0.1)
                                                            {
                                                                file.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (testData1 - OP.X), (testData2 - OP.Y), (testData5 - testData3)
                                                                    , (testData6 - testData4));
                                                            }
                                                            else
                                                            {
                                                                file.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (testData1 - OP.X), (testData2 - OP.Y), (testData5 - testData3)
                                                                    , (testData6 - testData4));
                                                            }
                                                        }
                                                        startX1 = testData1;
                                                        startY1 = testData2;
                                                    }
                                                }
                                            }
                                            #endregion

                                            ed.WriteMessage("\nﾜｲﾔｶｯﾄ終了条件を選択");
                                            // G40 cancels cutter compensation before the
                                            // tail-condition lines; it is written once per
                                            // outline.
                                            file.WriteLine("G40");
                                            #region  ﾜｲﾔｶｯﾄ終了条件ファイルの呼び出し
                                            // Tail-condition file, copied line by line in the same
                                            // way as the head file. A picked file that does not
                                            // exist adds nothing, and a cancel only prints the
                                            // status.
                                            PromptFileNameResult tailFileResult = ed.GetFileNameForOpen("ﾜｲﾔｶｯﾄ終了条件を選択");

                                            if (tailFileResult.Status == PromptStatus.OK)
                                            {

                                                if (File.Exists(tailFileResult.StringResult))
                                                {
                                                    using (StreamReader sr = new StreamReader(tailFileResult.StringResult))
                                                    {
                                                        string line;

                                                        // テキスト末尾まで一行づつ処理
                                                        while ((line = sr.ReadLine()) != null)
                                                        {
                                                            file.WriteLine(line);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                ed.WriteMessage("\nステータス {0}", tailFileResult.Status);
                                            }
                                            #endregion
                                        }
                                        // The next outline is picked before tr2 commits. The while
                                        // test on its status and DXF name decides whether another
                                        // outline is processed or the trailer is written.
                                        opt2 = new PromptEntityOptions("\nポリラインを選択:");
                                        opt2.SetRejectMessage("\nポリラインではありません");
                                        opt2.AddAllowedClass(typeof(Polyline), true);
                                        res2 = ed.GetEntity(opt2);

                                        // tr2 commits after the next pick, so this outline's
                                        // colour change is saved whether or not another outline
                                        // follows.
                                        tr2.Commit();
                                        // lst2 is emptied so the next outline's lead-in and
                                        // segments start in an empty list; lst1 is cleared when
                                        // that outline reaches tr2.
                                        lst2.Clear();
                                    }
                                }
                            }// while ループの終わり
                            //点列の書き出し
                            file.WriteLine("M02");//EIA・ISO7bit⇒M02 
                            file.WriteLine("%");
                            file.Close();
                        }
                    }
                }
                // Closing messages, printed after generation finishes or when the NC file prompt
                // was not OK; every return above skips them.
                ed.WriteMessage("\n\u3000");
                ed.WriteMessage("\n\u3000");
                ed.WriteMessage("\nNC-WED");
                ed.WriteMessage("\n終了します");
            }
            else
            {
                // Shown instead of running the command when N stayed 0.
                MessageBox.Show("体験期限が過ぎました", "体験版");
            }
        }
    }
}
