/*
 * Turns one or more open polylines into a wire-cut NC program. It runs only when the current year
 * and month pass a trial check, and it prompts for an origin, an output file and a tool-radius
 * compensation code. For each picked outline it then asks for a cutting direction and a start
 * point. Each outline is walked twice: the first pass fixes the first vertex and marks it with an
 * A text, and the second pass turns every vertex into a nine-string record. Those records are read
 * back nine strings at a time and written as G00, G01, G02 or G03 lines relative to the origin,
 * with head and tail condition files copied around each outline. Header lines are written once,
 * and M02 and % close the file when the selection loop ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.EditorInput;
using Itjp.Ijcad.Geometry;
using System.IO;
using System.Windows.Forms;

namespace selrenex
{
    public partial class NcCommands : Form1
    {

        /// <summary>
        /// Runs as the NC-WED1 command. All state lives in locals, so nothing carries over between
        /// runs. Within one run, several locals (soeji, j, headerWritten, sta1, stb1, mx2, my2)
        /// keep their values from one outline to the next, and the passes below rely on that order
        /// of updates.
        /// </summary>
        [CommandMethod("NC-WED1")]
        public void GenerateOpenWireCut()
        {
            Form5 form5 = new Form5();
            // form6 gets the output path through testData111 and is shown modally only when that
            // path already names a file. Choosing Cancel there ends the command before the file is
            // opened for writing.
            Form6 form6 = new Form6();

            // x1 and y1 take the polyline's first vertex in the first pass, and both the lead
            // record and the A marker read them. The second pass overwrites them vertex by vertex,
            // so afterwards they hold the last vertex until the next outline's first pass sets
            // them again.
            double x1 = 0.0;
            double y1 = 0.0;
            double x2 = 0.0;
            double y2 = 0.0;
            double x3 = 0.0;
            double y3 = 0.0;
            double polylineZ = 0.0;
            // The start point picked for the current outline. It feeds only the G00 rapid written
            // before the head condition file, after Origin is subtracted.
            double startPointX = 0.0;
            double startPointY = 0.0;

            // Fields of the record being read back. The j counter fills one of them per string, in
            // an order that depends on direction. With direction 2, the start and end pairs are
            // also swapped once the record is complete.
            double endX = 0.0;
            double endY = 0.0;
            double startX = 0.0;
            double startY = 0.0;
            double centerX = 0.0;
            double centerY = 0.0;
            double arcAngle = 0.0;
            double arcRadius = 0.0;
            double arcEndAngle = 0.0;

            // After validation this is 0, 1 or 2. It picks the G40, G41 or G42 prefix that goes on
            // the first compensated move of each outline.
            int compensation = 0;
            int headerWritten = 0;
            // Position from 0 to 8 inside the nine-string record being read. It is not reset
            // between outlines, but it returns to 0 at every record end. Every outline's list
            // holds a whole number of nine-string records, so j is 0 again when the next outline
            // starts.
            int j = 0;
            int k = 0;
            int p = 0;
            int ni = 0;

            // soeji is 0 only until a pass handles its first vertex. That vertex takes the second
            // branch below, which also stores it in sta1 and stb1 and raises soeji. The record
            // pass resets soeji to 0 and the first pass does not, so only the first outline's
            // first pass starts with it at 0.
            int soeji = 0;

            // Cutting direction entered by the user. 1 starts at point A; 2 follows the branch
            // for the opposite end. This value changes the field order both when
            // records are built and when they are read back.
            int direction = 0;

            // Scratch points for each vertex's angle. referencePoint comes from Polar2Points on
            // the segment centre, and the vector to it is the base direction that GetAngleTo
            // measures from. previousPoint and followingPoint are set only in the first pass.
            Point2d referencePoint;
            Point2d previousPoint;
            Point2d followingPoint;
            // polyline is opened in the first transaction and pline in the record transaction.
            // Both come from the same picked object id.
            Polyline polyline;
            Polyline pline;

            // sta1 and stb1 hold the pass's first vertex and become the end point of the last
            // vertex's record, so that record runs from the last vertex back to vertex 0. mx2 and
            // my2 hold the vertex after the current one, or the current one at the last index, and
            // give the next vertex's start. During read-back they are reused as scratch.
            double sta1 = 0.0;
            double stb1 = 0.0;
            double mx2 = 0.0;
            double my2 = 0.0;
            // spangle is the start angle written into arc records. gcy, the start point's height
            // above the centre, decides whether spangle is mirrored to the other half-turn.
            double spangle = 0.0;
            double enangle = 0.0;
            double gcx = 0.0;
            double gcy = 0.0;
            // firstVertexDone marks whether the first vertex of the outline has been captured in x1, y1, polylineZ. It
            // is reset per outline.
            int firstVertexDone = 0;
            // Count of the current outline's output strings. It is reset per outline. The M01
            // check below compares it against k, which is reset with it.
            int m = 0;

            // db and commandDatabase are the same active database. The origin and first-pass
            // transactions use db, while the direction, start and record transactions use
            // commandDatabase.
            Document doc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Database commandDatabase = doc.Database;
            Editor ed = doc.Editor;

            Point3d Origin;
            // output holds the records of the current pass. outputb first gathers the lead record
            // and then the second pass's vertex records. Afterwards it is refilled with a copy of
            // output, which the read-back loop walks.
            List<string> output = new List<string>();
            List<string> outputb = new List<string>();
            //==========================個人版==========================

            System.DateTime dt = System.DateTime.Now;
            // taiken starts at 0 and becomes 1 only when the current year and month match one of
            // the two checks below. Otherwise, the else branch at the end shows the trial message
            // and the command prompts for and writes nothing.
            int y = dt.Year;
            int mon = dt.Month;
            int taiken = 0;

            if (y == 2025 && mon == 1 && taiken == 0)
            {
                taiken = 1;
            }
            if (y == 2025 && mon == 2 && taiken == 0)
            {
                taiken = 1;
            }


            if (taiken == 1)
            {
                // Asks for the origin that every written X and Y is measured from, and marks it in
                // the drawing with an O text through acedCmd. A non-OK prompt status ends the
                // command before any file is chosen.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ed.WriteMessage("\n開形状のワイヤカット加工プログラム");
                    PromptPointOptions optOrigin = new PromptPointOptions("\n原点ポイント: ");
                    PromptPointResult resOrigin = ed.GetPoint(optOrigin);

                    if (resOrigin.Status == PromptStatus.OK)
                    {
                        // Echoes the origin with three decimals. The alignment of 0 in each format
                        // item adds no padding.
                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", resOrigin.Value.X, resOrigin.Value.Y, resOrigin.Value.Z);
                        using (ResultBuffer cmdObj = new ResultBuffer())
                        {
                            // The tokens form one command sequence: osnap set to none, then text
                            // at the picked point's X and Y, with 5 and 0 as the next two answers
                            // and O as the string.
                            cmdObj.Add(new TypedValue((int)LispDataType.Text, "osnap"));
                            cmdObj.Add(new TypedValue((int)LispDataType.Text, "none"));
                            cmdObj.Add(new TypedValue((int)LispDataType.Text, "text"));
                            cmdObj.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(resOrigin.Value.X, resOrigin.Value.Y)));
                            cmdObj.Add(new TypedValue((int)LispDataType.Double, 5));
                            cmdObj.Add(new TypedValue((int)LispDataType.Double, 0));
                            cmdObj.Add(new TypedValue((int)LispDataType.Text, "O"));
                            acedCmd(cmdObj.ResbufObject);
                        }
                        tr.Commit();
                        // Origin is assigned only on this OK path. The else path returns, so every
                        // later subtraction of Origin uses the picked point.
                        Origin = resOrigin.Value; //原点ポイント取得
                    }
                    else
                    {
                        // Any status other than OK, such as a cancel, leaves here, and the using
                        // block disposes the transaction without a commit.
                        ed.WriteMessage("\nステータス {0}", resOrigin.Status);
                        return;
                    }
                }

                //ボタン選択前の図形
                PromptSelectionResult pr = ed.SelectImplied();

                // Although an open-file prompt is used, the chosen path becomes the NC output: the
                // StreamWriter below creates or overwrites it. The path is echoed and handed to
                // form6 before its status is checked further down.
                PromptFileNameResult ncFileResult = ed.GetFileNameForOpen("NCデータ作成ファイルを記入");
                ed.WriteMessage("\nﾌｧｲﾙ名： {0}", ncFileResult.StringResult);

                form6.testData111 = ncFileResult.StringResult;

                // Only an existing file triggers form6; a new path goes straight on to the prompts
                // below.
                if (System.IO.File.Exists(ncFileResult.StringResult))
                {
                    // Cancel disposes form6 and returns. Any other dialog result falls through to
                    // the dispose below, and the command continues.
                    if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(form6) == DialogResult.Cancel)
                    {
                        ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                        form6.Dispose();
                        return;
                    }
                    form6.Dispose();
                }


                //戻り値でフォルダー名を処理
                if (ncFileResult.Status == PromptStatus.OK)
                {
                    // Everything from here to the footer runs only when the output prompt returned
                    // OK. Otherwise, control jumps to the closing messages.
                    ed.WriteMessage("\n結果は {0} です", ncFileResult.StringResult);


                    //==========================個人版==========================
                    PromptDoubleOptions compensationOptions = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                    // Read as a double. The next lines truncate it and check its range before
                    // anything is drawn or written.
                    PromptDoubleResult compensationResult = ed.GetDouble(compensationOptions);

                    if (compensationResult.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n工具径補正は{0}", compensationResult.Value);
                        // The value is truncated to int. Only 0, 1 and 2 select G40, G41 or G42
                        // below; any other value ends the command.
                        compensation = (int)compensationResult.Value;
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", compensationResult.Status);
                        return;
                    }
                    // Checks the truncated value. For example, 2.7 truncates to 2 and -0.5
                    // truncates to 0, and both are accepted, while 3 or -1 ends the command here.
                    if (compensation < 0 || compensation > 2)
                    {
                        ed.WriteMessage("\n入力値が範囲外です、中断します");
                        return;
                    }


                    //==========================個人版==========================
                    PromptEntityOptions entityOptions = new PromptEntityOptions("\nポリラインを選択:");
                    // The first outline is picked before the file is opened. Later outlines are
                    // picked at the bottom of the while loop, and that result drives its
                    // condition.
                    PromptEntityResult result = ed.GetEntity(entityOptions);
                    if (result.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", result.Status);
                        return;
                    }
                    // Prints the DXF class name of the pick, for example LWPOLYLINE for a
                    // lightweight polyline.
                    ed.WriteMessage("\n図形は: {0}", result.ObjectId.ObjectClass.DxfName);
                    // Only LWPOLYLINE picks are accepted, because the code below casts the object
                    // to Polyline and reads its vertices and arc segments.
                    if (result.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                    {
                        ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                        return;
                    }


                    // One writer serves the whole run. The header, each outline's moves and
                    // condition files, and the M02 footer all go to this file, which is created or
                    // truncated here.
                    using (StreamWriter sw = new StreamWriter(ncFileResult.StringResult))
                    {
                        // Runs once per outline. Cancelling the entity prompt, or picking
                        // something that is not an LWPOLYLINE, ends the loop, and the footer is
                        // still written. A break from the direction or start prompts ends it the
                        // same way.
                        while (result.Status == PromptStatus.OK && result.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                        {
                            // トランザクションを開始する
                            using (Transaction tr = db.TransactionManager.StartTransaction())
                            {
                                // パスポリラインを選択する
                                ObjectId pid = result.ObjectId;
                                // The object is taken by id from the pick. firstVertexDone is
                                // cleared next so that this pass captures this outline's own first
                                // vertex.
                                polyline = tr.GetObject(pid, OpenMode.ForRead) as Polyline;
                                firstVertexDone = 0;

                                // Upgrades the read-opened polyline just long enough to set colour
                                // index 3. The record transaction sets the same colour again on
                                // its own copy.
                                polyline.UpgradeOpen();
                                polyline.ColorIndex = 3;
                                polyline.DowngradeOpen();
                                if (polyline != null)
                                {
                                    // First pass over the vertices. Its record list is cleared at
                                    // the start of the second pass, so what this pass leaves
                                    // behind is x1, y1, polylineZ (the first vertex) and the marker text
                                    // at that point.
                                    for (int j1 = 0; j1 <= polyline.NumberOfVertices - 1; j1++)
                                    {
                                        // Besides the first vertex, this also reads vertex j1 + 1
                                        // into x3 and y3, so the polyline needs at least a second
                                        // vertex here.
                                        if (firstVertexDone == 0)
                                        {
                                            x1 = polyline.GetPoint3dAt(j1).X;
                                            y1 = polyline.GetPoint3dAt(j1).Y;
                                            polylineZ = polyline.GetPoint3dAt(j1).Z;
                                            x3 = polyline.GetPoint3dAt(j1 + 1).X;
                                            y3 = polyline.GetPoint3dAt(j1 + 1).Y;
                                            firstVertexDone = 1;
                                        }

                                        // Vertices after the pass's first one take this branch.
                                        // Their start comes from mx2 and my2, which the previous
                                        // turn set to this very vertex.
                                        if (soeji != 0)
                                        {
                                            // At the last index there is no next vertex, so x2 and
                                            // y2 take the last vertex itself.
                                            if (j1 == polyline.NumberOfVertices - 1)//ポリライン点数LAST
                                            {
                                                x2 = polyline.GetPoint3dAt(j1).X;
                                                y2 = polyline.GetPoint3dAt(j1).Y;
                                            }
                                            else
                                            {
                                                x2 = polyline.GetPoint3dAt(j1 + 1).X;
                                                y2 = polyline.GetPoint3dAt(j1 + 1).Y;
                                            }

                                            //==============================Arc図形処理=
                                            CircularArc3d arc3d = polyline.GetArcSegmentAt(j1);

                                            // Polar2Points is called with angle 0 and distance 10
                                            // from the segment centre. v1, from the centre to that
                                            // point, is the base direction that both angles below
                                            // are measured against.
                                            referencePoint = Polar2Points(new Point2d(arc3d.Center.X, arc3d.Center.Y), 0, 10.0);
                                            previousPoint = new Point2d(mx2, my2);                                                      //始点
                                            followingPoint = new Point2d(x2, y2);                                                            //終点

                                            Vector2d v1 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(referencePoint);    //中心から(ｘ1y1)へグサとした
                                            Vector2d sta = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(previousPoint);   //          (x2y2)
                                            Vector2d v2 = sta;
                                            // For the last vertex, the angle target is sta1 and
                                            // stb1, the pass's first vertex, which matches the end
                                            // point its record uses.
                                            if (j1 == polyline.NumberOfVertices - 1)//ポリライン点数LAST
                                            {
                                                v2 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(sta1, stb1));
                                            }
                                            else
                                            {
                                                v2 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(followingPoint);
                                            }
                                            // spangle is the angle between the base direction and
                                            // the centre-to-start vector, and it is the angle that
                                            // goes into arc records.
                                            spangle = v1.GetAngleTo(sta);
                                            enangle = v1.GetAngleTo(v2);
                                            gcx = mx2 - arc3d.Center.X;
                                            // gcy is the start point's height above the centre.
                                            // Its sign chooses which of the two mirroring tests
                                            // below applies.
                                            gcy = my2 - arc3d.Center.Y;
                                            // A start on or below the centre line is mirrored to
                                            // 6.28318 minus its angle. For example, 1.571 becomes
                                            // 4.712, so starts below the line get angles past half
                                            // a turn.
                                            if (gcy <= 0)//                   中心線より下はマイナス
                                            {
                                                spangle = 6.28318 - spangle;
                                                enangle = 6.28318 - enangle;
                                            }

                                            // A start above the centre line whose angle is past
                                            // 3.14159 is mirrored back the same way. For example,
                                            // 4.000 becomes 2.283.
                                            if (gcy > 0 && spangle > 3.14159)
                                            {
                                                spangle = 6.28318 - spangle;
                                                enangle = 6.28318 - enangle;
                                            }

                                            // An arc with radius exactly 1, centred exactly on
                                            // 0,0, is the case the code treats as a straight
                                            // segment. Its centre fields become the 9999.999
                                            // marker, which the read-back loop turns into a G01
                                            // move.
                                            if (arc3d.Radius == 1 && arc3d.Center.X == 0 && arc3d.Center.Y == 0)          //円
                                            {
                                                // Straight record layout: end X and Y, start X and
                                                // Y, the 9999.999 pair, then three flag fields. For
                                                // the last vertex, the end is sta1 and stb1.
                                                if (j1 == polyline.NumberOfVertices - 1)//ポリライン点数LAST
                                                {
                                                    output.Add(sta1.ToString("0.000"));                          //終点Xsta1
                                                    output.Add(stb1.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    output.Add(polyline.GetPoint3dAt(j1 + 1).X.ToString("0.000"));                          //終点X
                                                    output.Add(polyline.GetPoint3dAt(j1 + 1).Y.ToString("0.000"));
                                                }
                                                output.Add(polyline.GetPoint3dAt(j1).X.ToString("0.000"));            //始点       
                                                output.Add(polyline.GetPoint3dAt(j1).Y.ToString("0.000"));
                                                // 9999.999 in both centre fields is the
                                                // straight-segment marker. The read-back loop
                                                // compares against it exactly, so these two strings
                                                // must match the literal there.
                                                output.Add("9999.999");                                               //円の指定
                                                output.Add("9999.999");

                                                // The last vertex's record gets 0.001 in all three
                                                // flag fields. The read-back loop checks for exactly
                                                // this triple to recognise the record that returns
                                                // to vertex 0.
                                                if (j1 == polyline.NumberOfVertices - 1)              //ポリライン点数離すｾｯﾄで動かす
                                                {                                                                     //ポリライン点数LAST
                                                    output.Add("0.001");
                                                    output.Add("0.001");
                                                    output.Add("0.001");
                                                }
                                                else
                                                {
                                                    output.Add("0.000");                                              //角度２点
                                                    output.Add("0.000");
                                                    output.Add("0.000");
                                                }
                                            }
                                            else
                                            {
                                                //円以外
                                                if (j1 == polyline.NumberOfVertices - 1)//ポリライン点数LAST
                                                {
                                                    // Arc record layout: end, start, centre X and Y,
                                                    // spangle, radius and the arc's EndAngle. That is
                                                    // nine strings, the same count as a straight record,
                                                    // which the reader's j counter relies on.
                                                    output.Add(sta1.ToString("0.000"));                          //終点Xsta1
                                                    output.Add(stb1.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    output.Add(polyline.GetPoint3dAt(j1 + 1).X.ToString("0.000"));                          //終点X
                                                    output.Add(polyline.GetPoint3dAt(j1 + 1).Y.ToString("0.000"));
                                                }
                                                output.Add(polyline.GetPoint3dAt(j1).X.ToString("0.000"));            //始点       
                                                output.Add(polyline.GetPoint3dAt(j1).Y.ToString("0.000"));
                                                output.Add((arc3d.Center.X).ToString("0.000"));
                                                output.Add((arc3d.Center.Y).ToString("0.000"));
                                                // spangle, radius and EndAngle are later read as
                                                // arcAngle, arcRadius and arcEndAngle, and they
                                                // decide between G02 and G03.
                                                output.Add(spangle.ToString("0.000"));                              //spangle
                                                output.Add(arc3d.Radius.ToString("0.000"));                         //r         長さ
                                                output.Add(arc3d.EndAngle.ToString("0.000"));                       //EndAngle  終点の指定
                                            }
                                        }
                                        else
                                        {
                                            // The pass's first vertex lands here. It takes its
                                            // start from its own coordinates, since mx2 and my2
                                            // have not yet been set for it in this pass.
                                            CircularArc3d arc3d = polyline.GetArcSegmentAt(j1);

                                            referencePoint = Polar2Points(new Point2d(arc3d.Center.X, arc3d.Center.Y), 0, 10.0);
                                            Vector2d v1 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(referencePoint);    //中心から(ｘ1y1)へグサとした
                                            Vector2d sta = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(polyline.GetPoint3dAt(j1).X, polyline.GetPoint3dAt(j1).Y));   //          (x2y2)
                                            Vector2d v2 = sta;

                                            if (j1 == polyline.NumberOfVertices - 1)//ポリライン点数LAST
                                            {
                                                v2 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(sta1, stb1));
                                            }
                                            else
                                            {
                                                v2 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(polyline.GetPoint3dAt(j1 + 1).X, polyline.GetPoint3dAt(j1 + 1).Y));
                                            }

                                            spangle = v1.GetAngleTo(sta);
                                            enangle = v1.GetAngleTo(v2);
                                            // Same mirroring test as in the branch above, with the
                                            // start taken straight from vertex j1.
                                            gcx = polyline.GetPoint3dAt(j1).X - arc3d.Center.X;
                                            gcy = polyline.GetPoint3dAt(j1).Y - arc3d.Center.Y;
                                            if (gcy <= 0)//                   中心線より下はマイナス
                                            {
                                                spangle = 6.28318 - spangle;
                                                enangle = 6.28318 - enangle;
                                            }

                                            if (gcy > 0 && spangle > 3.14159)
                                            {
                                                spangle = 6.28318 - spangle;
                                                enangle = 6.28318 - enangle;
                                            }

                                            // Records here use the same two nine-string layouts as
                                            // the branch above, including the 0.001 triple for the
                                            // last index.
                                            if (arc3d.Radius == 1 && arc3d.Center.X == 0 && arc3d.Center.Y == 0)          //円
                                            {
                                                if (j1 == polyline.NumberOfVertices - 1)                //ポリライン点数LAST
                                                {
                                                    output.Add(sta1.ToString("0.000"));                          //終点Xsta1
                                                    output.Add(stb1.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    output.Add(polyline.GetPoint3dAt(j1 + 1).X.ToString("0.000"));                          //終点X
                                                    output.Add(polyline.GetPoint3dAt(j1 + 1).Y.ToString("0.000"));
                                                }
                                                output.Add(polyline.GetPoint3dAt(j1).X.ToString("0.000"));            //始点       
                                                output.Add(polyline.GetPoint3dAt(j1).Y.ToString("0.000"));
                                                output.Add("9999.999");                                               //円の指定
                                                output.Add("9999.999");

                                                if (j1 == polyline.NumberOfVertices - 1)              //ポリライン点数離すｾｯﾄで動かす
                                                {                                                                     //ポリライン点数LAST
                                                    output.Add("0.001");
                                                    output.Add("0.001");
                                                    output.Add("0.001");
                                                }
                                                else
                                                {
                                                    output.Add("0.000");                                              //角度２点
                                                    output.Add("0.000");
                                                    output.Add("0.000");
                                                }
                                            }
                                            else
                                            {
                                                //円以外
                                                if (j1 == polyline.NumberOfVertices - 1)                //ポリライン点数LAST
                                                {
                                                    output.Add(sta1.ToString("0.000"));                          //終点Xsta1
                                                    output.Add(stb1.ToString("0.000"));
                                                }
                                                else
                                                {
                                                    output.Add(polyline.GetPoint3dAt(j1 + 1).X.ToString("0.000"));                          //終点X
                                                    output.Add(polyline.GetPoint3dAt(j1 + 1).Y.ToString("0.000"));
                                                }
                                                output.Add(polyline.GetPoint3dAt(j1).X.ToString("0.000"));            //始点       
                                                output.Add(polyline.GetPoint3dAt(j1).Y.ToString("0.000"));
                                                output.Add((arc3d.Center.X).ToString("0.000"));
                                                output.Add((arc3d.Center.Y).ToString("0.000"));
                                                output.Add(spangle.ToString("0.000"));                              //spangle
                                                output.Add(arc3d.Radius.ToString("0.000"));                         //r         長さ
                                                output.Add(arc3d.EndAngle.ToString("0.000"));                       //EndAngle  終点の指定
                                            }

                                            // Stores the pass's first vertex. The last vertex's
                                            // record uses it as its end point, so the final record
                                            // runs from vertex n-1 back to vertex 0.
                                            sta1 = polyline.GetPoint3dAt(j1).X;
                                            stb1 = polyline.GetPoint3dAt(j1).Y;

                                            // From now on soeji is nonzero, so the remaining
                                            // vertices of the pass take the first branch.
                                            soeji++;
                                        }

                                        // mx2 and my2 carry the next segment's start into the next
                                        // turn. At the last index they keep that vertex, since
                                        // there is no next one.
                                        if (j1 == polyline.NumberOfVertices - 1)
                                        {
                                            mx2 = polyline.GetPoint3dAt(j1).X;
                                            my2 = polyline.GetPoint3dAt(j1).Y;
                                        }
                                        else
                                        {
                                            mx2 = polyline.GetPoint3dAt(j1 + 1).X;
                                            my2 = polyline.GetPoint3dAt(j1 + 1).Y;
                                        }

                                    }

                                    p = 0;

                                    //==========================個人版==========================
                                    using (ResultBuffer cmdObj = new ResultBuffer())
                                    {
                                        // Switches to a top view, then places the text A at the
                                        // first vertex (x1, y1, polylineZ), with 5 and 0 as the
                                        // next answers. The direction prompt below refers to this
                                        // A point.
                                        cmdObj.Add(new TypedValue((int)LispDataType.Text, "_view"));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Text, "_top"));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(x1, y1, polylineZ)));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Double, 5));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Double, 0));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Text, "A"));
                                        acedCmd(cmdObj.ResbufObject);
                                    }
                                    // Commits the colour change and the marker. polyline is not
                                    // read after this; the record pass reopens the object by id.
                                    tr.Commit();
                                }

                                //==========================ポイント集め==========================
                                using (Transaction tr1 = commandDatabase.TransactionManager.StartTransaction())
                                {
                                    // 1 cuts from A, 2 from the opposite end. Any other value,
                                    // like a cancel, ends the outline loop and the program.
                                    PromptDoubleOptions directionOptions = new PromptDoubleOptions("\n加工方向は < A点ｽﾀｰﾄ--1 or Aの逆端点からｽﾀｰﾄ--2 >:");
                                    PromptDoubleResult directionResult = ed.GetDouble(directionOptions);

                                    if (directionResult.Status == PromptStatus.OK)
                                    {
                                        // Truncated to int, so 1.9 gives 1. The range check below
                                        // then accepts only 1 or 2.
                                        direction = (int)directionResult.Value;
                                        ed.WriteMessage("\n加工方向は {0} です", directionResult.Value);
                                        //==========================個人版==========================
                                        using (ResultBuffer cmdObj = new ResultBuffer())
                                        {
                                            // Sends a lone U command through acedCmd once the
                                            // direction prompt returned OK, before the range check
                                            // runs.
                                            cmdObj.Add(new TypedValue((int)LispDataType.Text, "U"));
                                            acedCmd(cmdObj.ResbufObject);
                                        }
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", directionResult.Status);
                                        break;
                                    }
                                    // A break here leaves the outline loop from inside this
                                    // transaction's using block. The transaction is disposed
                                    // without a commit, and the footer is still written after the
                                    // loop.
                                    if (direction != 1 && direction != 2)
                                    {
                                        ed.WriteMessage("\n入力値が範囲外です、中断します");
                                        break;
                                    }


                                    // 始点取得
                                    PromptPointOptions optFrom = new PromptPointOptions("\nスタートポイントは: ");
                                    // The wire's entry point. The G00 rapid later targets it
                                    // relative to Origin, and an S text marks it in the drawing.
                                    PromptPointResult resFrom = ed.GetPoint(optFrom);

                                    if (resFrom.Status == PromptStatus.OK)
                                    {
                                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}", resFrom.Value.X, resFrom.Value.Y);
                                        startPointX = resFrom.Value.X;
                                        startPointY = resFrom.Value.Y;
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", resFrom.Status);
                                        break;
                                    }

                                    using (ResultBuffer cmdObj = new ResultBuffer())
                                    {
                                        // Places the S text at the picked X and Y, at the Z of the
                                        // first vertex from the first pass.
                                        cmdObj.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(resFrom.Value.X, resFrom.Value.Y, polylineZ)));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Double, 5));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Double, 0));
                                        cmdObj.Add(new TypedValue((int)LispDataType.Text, "S"));
                                        acedCmd(cmdObj.ResbufObject);
                                    }
                                    tr1.Commit();
                                }

                                // Record transaction: rebuilds this outline's records from scratch
                                // into outputb and output, then reads them back and writes this
                                // outline's NC lines.
                                using (Transaction tr2 = commandDatabase.TransactionManager.StartTransaction())
                                {
                                    // outputをクリア
                                    output.Clear();
                                    // Resetting soeji sends vertex 0 through the branch that
                                    // stores sta1 and stb1, so the closing record ends at this
                                    // outline's own vertex 0.
                                    firstVertexDone = 0;
                                    soeji = 0;

                                    // Re-opens the same object id in this transaction. polyline
                                    // from the earlier transaction was closed by its commit, so
                                    // only pline is read below.
                                    pline = tr2.GetObject(pid, OpenMode.ForRead) as Polyline;
                                    ed.WriteMessage("\n図形は: {0}", pline.ObjectId.ObjectClass.DxfName);
                                    if (pline.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                                    {
                                        ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                        return;
                                    }



                                    // Sets colour index 3 again on the reopened outline.
                                    pline.UpgradeOpen();
                                    pline.ColorIndex = 3;
                                    pline.DowngradeOpen();

                                    if (result.Status == PromptStatus.OK)
                                    {
                                        //始点の方向で
                                        if (direction == 1)
                                        {
                                            // Direction 1 lead record: its end is vertex 0 and its
                                            // start is x1 and y1 (also vertex 0, from the first
                                            // pass), with the straight marker and three 0.000
                                            // flags. When read back, it becomes the compensated
                                            // G01 move to point A.
                                            outputb.Add(pline.GetPoint3dAt(0).X.ToString("0.000"));          //A点スタートを決めている
                                            outputb.Add(pline.GetPoint3dAt(0).Y.ToString("0.000"));
                                            outputb.Add(x1.ToString("0.000"));                          //終点
                                            outputb.Add(y1.ToString("0.000"));
                                            outputb.Add("9999.999");                                             //直線の始終点
                                            outputb.Add("9999.999");
                                            outputb.Add("0.000");                                           //直線の指定
                                            outputb.Add("0.000");
                                            outputb.Add("0.000");
                                        }
                                        else
                                        {
                                            // The direction 2 lead record is stored already in
                                            // reversed field order (flags, marker pair, then Y
                                            // before X), so the direction 2 reader assigns the
                                            // same fields. That reader then skips it as the first
                                            // complete record.
                                            outputb.Add("0.000");
                                            outputb.Add("0.000");
                                            outputb.Add("0.000");
                                            outputb.Add("9999.999");
                                            outputb.Add("9999.999");
                                            outputb.Add(pline.GetPoint3dAt(0).Y.ToString("0.000"));
                                            outputb.Add(pline.GetPoint3dAt(0).X.ToString("0.000"));
                                            outputb.Add(y1.ToString("0.000"));
                                            outputb.Add(x1.ToString("0.000"));
                                        }

                                        // The lead record goes into output first, and outputb is
                                        // emptied for the vertex records.
                                        output.AddRange(outputb);
                                        outputb.Clear();

                                        // Rebuilds the vertex records with the same rules as the
                                        // first pass, but into outputb, so they can be reversed as
                                        // one block for direction 2.
                                        for (int j1 = 0; j1 <= pline.NumberOfVertices - 1; j1++)
                                        {
                                            //==========================Arc図形処理==========================
                                            if (soeji != 0)
                                            {
                                                // As in the first pass, x2 and y2 are the next
                                                // vertex, or the last vertex itself at the final
                                                // index.
                                                if (j1 == pline.NumberOfVertices - 1)//ポリライン点数LAST
                                                {
                                                    x2 = pline.GetPoint3dAt(j1).X;
                                                    y2 = pline.GetPoint3dAt(j1).Y;
                                                }
                                                else
                                                {
                                                    x2 = pline.GetPoint3dAt(j1 + 1).X;
                                                    y2 = pline.GetPoint3dAt(j1 + 1).Y;
                                                }
                                                //==============================Arc図形処理=
                                                CircularArc3d arc3d = pline.GetArcSegmentAt(j1);

                                                // Same base direction as in the first pass: from the
                                                // centre towards the point Polar2Points gives at
                                                // angle 0 and distance 10.
                                                referencePoint = Polar2Points(new Point2d(arc3d.Center.X, arc3d.Center.Y), 0, 10.0);

                                                Vector2d v1 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(referencePoint);    //中心から(ｘ1y1)へグサとした
                                                // The start vector uses mx2 and my2, which the
                                                // previous turn set to this vertex.
                                                Vector2d sta = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(mx2, my2));   //          (x2y2)
                                                Vector2d v2 = sta;

                                                // At the last index, the angle target is vertex 0
                                                // (sta1, stb1), the same end that the closing record
                                                // uses.
                                                if (j1 == pline.NumberOfVertices - 1)//ポリライン点数LAST
                                                {
                                                    v2 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(sta1, stb1));
                                                }
                                                else
                                                {
                                                    v2 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(x2, y2));
                                                }

                                                // Mirroring follows the same two gcy tests as the
                                                // first pass. For example, a start below the centre
                                                // with angle 1.571 ends as 4.712.
                                                spangle = v1.GetAngleTo(sta);
                                                enangle = v1.GetAngleTo(v2);
                                                gcx = mx2 - arc3d.Center.X;
                                                gcy = my2 - arc3d.Center.Y;
                                                if (gcy <= 0)//                   中心線より下はマイナス
                                                {
                                                    spangle = 6.28318 - spangle;
                                                    enangle = 6.28318 - enangle;
                                                }

                                                if (gcy > 0 && spangle > 3.14159)
                                                {
                                                    spangle = 6.28318 - spangle;
                                                    enangle = 6.28318 - enangle;
                                                }

                                                // Radius 1 at exactly 0,0 again selects the straight
                                                // record with the 9999.999 marker.
                                                if (arc3d.Radius == 1 && arc3d.Center.X == 0 && arc3d.Center.Y == 0)        //円
                                                {
                                                    // Straight record. For the last index, the end is
                                                    // sta1 and stb1, so the record closes the outline
                                                    // back to vertex 0.
                                                    if (j1 == pline.NumberOfVertices - 1)                //ポリライン点数LAST
                                                    {
                                                        outputb.Add(sta1.ToString("0.000"));                          //終点Xsta1
                                                        outputb.Add(stb1.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        outputb.Add(pline.GetPoint3dAt(j1 + 1).X.ToString("0.000"));                          //終点X
                                                        outputb.Add(pline.GetPoint3dAt(j1 + 1).Y.ToString("0.000"));
                                                    }
                                                    outputb.Add(pline.GetPoint3dAt(j1).X.ToString("0.000"));            //始点       
                                                    outputb.Add(pline.GetPoint3dAt(j1).Y.ToString("0.000"));
                                                    outputb.Add("9999.999");                                               //円の指定
                                                    outputb.Add("9999.999");

                                                    // The 0.001 triple marks the closing record, from
                                                    // the last vertex back to vertex 0.
                                                    if (j1 == pline.NumberOfVertices - 1)              //ポリライン点数離すｾｯﾄで動かす
                                                    {                                                 
                                                        outputb.Add("0.001");
                                                        outputb.Add("0.001");
                                                        outputb.Add("0.001");
                                                    }
                                                    else

                                                    {
                                                        outputb.Add("0.000");                                              //角度２点
                                                        outputb.Add("0.000");
                                                        outputb.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    //円以外
                                                    if (j1 == pline.NumberOfVertices - 1)                //ポリライン点数LAST
                                                    {
                                                        // Arc record in the same nine-field order as in the
                                                        // first pass.
                                                        outputb.Add(sta1.ToString("0.000"));                          //終点Xsta1
                                                        outputb.Add(stb1.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        outputb.Add(pline.GetPoint3dAt(j1 + 1).X.ToString("0.000"));                          //終点X
                                                        outputb.Add(pline.GetPoint3dAt(j1 + 1).Y.ToString("0.000"));
                                                    }
                                                    outputb.Add(pline.GetPoint3dAt(j1).X.ToString("0.000"));            //始点       
                                                    outputb.Add(pline.GetPoint3dAt(j1).Y.ToString("0.000"));
                                                    outputb.Add((arc3d.Center.X).ToString("0.000"));
                                                    outputb.Add((arc3d.Center.Y).ToString("0.000"));
                                                    outputb.Add(spangle.ToString("0.000"));                              //spangle
                                                    outputb.Add(arc3d.Radius.ToString("0.000"));                         //r         長さ
                                                    outputb.Add(arc3d.EndAngle.ToString("0.000"));                       //EndAngle  終点の指定
                                                }
                                            }
                                            else
                                            {
                                                // Vertex 0 of this pass: the start vector and the
                                                // mirroring test read the vertex directly instead of
                                                // mx2 and my2.
                                                CircularArc3d arc3d = pline.GetArcSegmentAt(j1);

                                                referencePoint = Polar2Points(new Point2d(arc3d.Center.X, arc3d.Center.Y), 0, 10.0);
                                                Vector2d v1 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(referencePoint);    //中心から(ｘ1y1)へグサとした
                                                Vector2d sta = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(pline.GetPoint3dAt(j1).X, pline.GetPoint3dAt(j1).Y));   //          (x2y2)
                                                Vector2d v2 = sta;

                                                if (j1 == pline.NumberOfVertices - 1)//ポリライン点数LAST
                                                {
                                                    v2 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(sta1, stb1));
                                                }
                                                else
                                                {
                                                    v2 = new Point2d(arc3d.Center.X, arc3d.Center.Y).GetVectorTo(new Point2d(pline.GetPoint3dAt(j1 + 1).X, pline.GetPoint3dAt(j1 + 1).Y));
                                                }

                                                spangle = v1.GetAngleTo(sta);
                                                enangle = v1.GetAngleTo(v2);
                                                // gcy is measured from vertex j1 itself here. Its
                                                // sign picks the mirroring exactly as above.
                                                gcx = pline.GetPoint3dAt(j1).X - arc3d.Center.X;
                                                gcy = pline.GetPoint3dAt(j1).Y - arc3d.Center.Y;
                                                if (gcy <= 0)//                   中心線より下はマイナス
                                                {
                                                    spangle = 6.28318 - spangle;
                                                    enangle = 6.28318 - enangle;
                                                }

                                                if (gcy > 0 && spangle > 3.14159)
                                                {
                                                    spangle = 6.28318 - spangle;
                                                    enangle = 6.28318 - enangle;
                                                }

                                                // Same straight versus arc choice and layouts as the
                                                // branch above.
                                                if (arc3d.Radius == 1 && arc3d.Center.X == 0 && arc3d.Center.Y == 0)          //円
                                                {
                                                    if (j1 == pline.NumberOfVertices - 1)                //ポリライン点数LAST
                                                    {
                                                        outputb.Add(sta1.ToString("0.000"));                          //終点Xsta1
                                                        outputb.Add(stb1.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        outputb.Add(pline.GetPoint3dAt(j1 + 1).X.ToString("0.000"));                          //終点X
                                                        outputb.Add(pline.GetPoint3dAt(j1 + 1).Y.ToString("0.000"));
                                                    }
                                                    outputb.Add(pline.GetPoint3dAt(j1).X.ToString("0.000"));            //始点       
                                                    outputb.Add(pline.GetPoint3dAt(j1).Y.ToString("0.000"));
                                                    outputb.Add("9999.999");                                               //円の指定
                                                    outputb.Add("9999.999");

                                                    if (j1 == pline.NumberOfVertices - 1)              //ポリライン点数離すｾｯﾄで動かす
                                                    {                                                                   
                                                        outputb.Add("0.001");
                                                        outputb.Add("0.001");
                                                        outputb.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        outputb.Add("0.000");                                              //角度２点
                                                        outputb.Add("0.000");
                                                        outputb.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    //円以外
                                                    if (j1 == pline.NumberOfVertices - 1)                //ポリライン点数LAST
                                                    {
                                                        outputb.Add(sta1.ToString("0.000"));                          //終点Xsta1
                                                        outputb.Add(stb1.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        outputb.Add(pline.GetPoint3dAt(j1 + 1).X.ToString("0.000"));                          //終点X
                                                        outputb.Add(pline.GetPoint3dAt(j1 + 1).Y.ToString("0.000"));
                                                    }
                                                    outputb.Add(pline.GetPoint3dAt(j1).X.ToString("0.000"));            //始点       
                                                    outputb.Add(pline.GetPoint3dAt(j1).Y.ToString("0.000"));
                                                    outputb.Add((arc3d.Center.X).ToString("0.000"));
                                                    outputb.Add((arc3d.Center.Y).ToString("0.000"));
                                                    outputb.Add(spangle.ToString("0.000"));                              //spangle
                                                    outputb.Add(arc3d.Radius.ToString("0.000"));                         //r         長さ
                                                    outputb.Add(arc3d.EndAngle.ToString("0.000"));                       //EndAngle  終点の指定
                                                }


                                                // sta1 and stb1 become this outline's vertex 0.
                                                // Later turns read them only at the last index.
                                                sta1 = pline.GetPoint3dAt(j1).X;
                                                stb1 = pline.GetPoint3dAt(j1).Y;

                                                soeji++;
                                            }

                                            // Sets the start for the next turn's vertex, or keeps
                                            // the last vertex at the final index.
                                            if (j1 == pline.NumberOfVertices - 1)
                                            {
                                                mx2 = pline.GetPoint3dAt(j1).X;
                                                my2 = pline.GetPoint3dAt(j1).Y;
                                            }
                                            else
                                            {
                                                mx2 = pline.GetPoint3dAt(j1 + 1).X;
                                                my2 = pline.GetPoint3dAt(j1 + 1).Y;
                                            }

                                            // x1 and y1 follow the loop and end on the last
                                            // vertex. The lead record was built before the loop,
                                            // so it still holds vertex 0.
                                            x1 = pline.GetPoint3dAt(j1).X;
                                            y1 = pline.GetPoint3dAt(j1).Y;
                                        }

                                        p = 0;
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nポリラインではありません");
                                        return;
                                    }

                                    // Reversing the whole vertex list reverses both the record
                                    // order and the field order inside every record. For example,
                                    // records R0, R1, R2 become R2', R1', R0', where each primed
                                    // record lists its nine fields backwards; the direction 2
                                    // reader undoes the field order.
                                    if (direction == 2)
                                    {
                                        outputb.Reverse();
                                    }

                                    // output now holds the lead record followed by the vertex
                                    // records, in forward or reversed order.
                                    output.AddRange(outputb);
                                    outputb.Clear();
                                    p = 0;

                                    // outputb becomes a copy of output, and the read-back loop
                                    // walks this copy.
                                    outputb.Clear();
                                    outputb.AddRange(output);
                                    // Counts the strings into m. For example, a lead-in plus
                                    // four segments gives 45.
                                    m = 0;
                                    foreach (string b in outputb)
                                    {
                                        m++;
                                    }

                                    // headerWritten acts as a once-only flag. The program start, absolute
                                    // mode, coordinate reset and rapid to zero are written only
                                    // before the first outline.
                                    if (headerWritten == 0)
                                    {
                                        // %, then G90 for absolute coordinates, G92 to set the
                                        // current position as X0 Y0, and a G00 rapid to 0,0.
                                        sw.WriteLine("%");
                                        sw.WriteLine("G90");
                                        sw.WriteLine("G92X0.Y0.");
                                        sw.WriteLine("G00X0.Y0.");

                                        headerWritten = 1;
                                    }

                                    //==========================個人版==========================

                                    sw.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}", startPointX - Origin.X, startPointY - Origin.Y);


                                    // The G00 just written rapids to the start point relative to
                                    // Origin. For example, origin 100,50 and start 120,60 give
                                    // G00X20.000Y10.000. The head condition file chosen here is
                                    // copied in next.
                                    ed.WriteMessage("\nﾜｲﾔｶｯﾄ先頭条件を選択");
                                    PromptFileNameResult headFileResult = ed.GetFileNameForOpen("ﾜｲﾔｶｯﾄ先頭条件を選択");

                                    if (headFileResult.Status == PromptStatus.OK)
                                    {
                                        if (System.IO.File.Exists(headFileResult.StringResult))
                                        {
                                            // Each line of the chosen file is copied unchanged. A
                                            // missing file or a cancelled prompt writes nothing,
                                            // and processing continues.
                                            using (System.IO.StreamReader reader = new System.IO.StreamReader(headFileResult.StringResult))
                                            {
                                                string readVal;
                                                while ((readVal = reader.ReadLine()) != null)
                                                {
                                                    sw.WriteLine(readVal);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", headFileResult.Status);
                                    }


                                    //モード
                                    int WireCutMode = 2;
                                    // WireCutMode is fixed at 2, so wherever the read-back code
                                    // branches on it, the mode 2 path runs and p stays 0. From
                                    // here on, mx2 and my2 serve as scratch for the direction 2
                                    // swap.
                                    mx2 = 999; my2 = 999; ni = 0;

                                    if (WireCutMode == 2)
                                    {
                                        p = 0;
                                    }

                                    if (WireCutMode == 1 && p == 1)
                                    {
                                        p = 2;

                                    }
                                    if (WireCutMode == 1 && p == 3)
                                    {
                                        p = 2;

                                    }

                                    // ni is 0 (2 once the direction 2 lead record is skipped)
                                    // until the first move of this outline has been written with
                                    // the compensation code. After that it is 1, and moves are
                                    // written as plain G01.
                                    ni = 0;

                                    // For direction 1, m is lowered by 9, so the M01 test below
                                    // fires at the same point in the cut as it does for direction
                                    // 2. The worked example is at that test.
                                    if (direction == 1)
                                    {
                                        m -= 9;
                                    }

                                    // k counts this outline's strings read, so it lines up with
                                    // m only through the adjustment above.
                                    k = 0;
                                    // Reads the copy one string at a time. double.Parse reads what
                                    // ToString("0.000") wrote under the same current culture, so
                                    // marker values such as 0.001 and 9999.999 compare exactly.
                                    foreach (string b in outputb)
                                    {
                                        k++;

                                        // j walks from 0 to 8 through a record. For direction 1
                                        // the fields arrive as stored: end X, end Y, start X,
                                        // start Y, centre X, centre Y, angle, radius, end angle.
                                        // For direction 2 the record is reversed, so the same
                                        // fields arrive in the opposite order.
                                        if (j == 0)
                                        {
                                            if (direction == 1)
                                            {
                                                endX = double.Parse(b);
                                            }
                                            else
                                            {
                                                // Direction 2 sees the stored end angle first,
                                                // because the block reversal put the ninth field at
                                                // the front.
                                                arcEndAngle = double.Parse(b);
                                            }
                                            j = 1;
                                        }
                                        else if (j == 1)
                                        {
                                            if (direction == 1)
                                            {
                                                endY = double.Parse(b);
                                            }
                                            else
                                            {
                                                arcRadius = double.Parse(b);
                                            }
                                            j = 2;
                                        }
                                        else if (j == 2)
                                        {
                                            if (direction == 1)
                                            {
                                                startX = double.Parse(b);
                                            }
                                            else
                                            {
                                                arcAngle = double.Parse(b);
                                            }
                                            j = 3;
                                        }
                                        else if (j == 3)
                                        {
                                            if (direction == 1)
                                            {
                                                startY = double.Parse(b);
                                            }
                                            else
                                            {
                                                centerY = double.Parse(b);
                                            }
                                            j = 4;
                                        }
                                        else if (j == 4)
                                        {
                                            // Centre X is the middle field of the nine, so both
                                            // directions read it at j = 4.
                                            if (direction == 1)
                                            {
                                                centerX = double.Parse(b);
                                            }
                                            else
                                            {
                                                centerX = double.Parse(b);
                                            }
                                            j = 5;
                                        }
                                        else if (j == 5)
                                        {
                                            if (direction == 1)
                                            {
                                                centerY = double.Parse(b);
                                            }
                                            else
                                            {
                                                startY = double.Parse(b);
                                            }
                                            j = 6;
                                        }
                                        else if (j == 6)
                                        {
                                            if (direction == 1)
                                            {
                                                arcAngle = double.Parse(b);
                                            }
                                            else
                                            {
                                                startX = double.Parse(b);
                                            }
                                            j = 7;
                                        }
                                        else if (j == 7)
                                        {
                                            if (direction == 1)
                                            {
                                                arcRadius = double.Parse(b);
                                            }
                                            else
                                            {
                                                endY = double.Parse(b);
                                            }
                                            j = 8;
                                        }
                                        else if (j == 8)
                                        {
                                            if (direction == 1)
                                            {
                                                arcEndAngle = double.Parse(b);
                                            }
                                            else
                                            {
                                                endX = double.Parse(b);
                                            }
                                            // The ninth string completes the record. j returns to
                                            // 0, and the move for this record is written below.
                                            j = 0;


                                            // In direction 2 the first complete record is skipped
                                            // and writes no move. The flag is then set to 2, so
                                            // the next move still carries the compensation code.
                                            if (ni == 0 && (direction == 2))                            //最初の移動だけ
                                            {
                                                ni = 2;
                                            }
                                            else
                                            {
                                                if (WireCutMode == 1 && p == 2)
                                                {
                                                    p = 3;
                                                }
                                                // Direction 2 swaps start and end so the segment is
                                                // cut backwards, with mx2 and my2 holding the old
                                                // start during the swap. For example, start 0,0 and
                                                // end 10,0 become start 10,0 and end 0,0.
                                                if (direction == 2)  //ｶｯﾄ方向２
                                                {
                                                    mx2 = startX;
                                                    my2 = startY;
                                                    startX = endX;
                                                    startY = endY;
                                                    endX = mx2;
                                                    endY = my2;
                                                }
                                                else
                                                {                         //ｶｯﾄ方向１
                                                    // In direction 1 the stored end stays the end, and
                                                    // mx2 and my2 just take a copy of it.
                                                    mx2 = endX;
                                                    my2 = endY;
                                                }

                                                // Because every record has nine strings, this fires
                                                // just before the outline's second-to-last segment.
                                                // For example, four vertices give m = 45. Direction
                                                // 1 lowers it to 36, so M01 comes at k = 27, before
                                                // the record from vertex 1 to 2. Direction 2 keeps
                                                // 45, so it comes at k = 36, before the reversed
                                                // record from vertex 2 to 1.
                                                if (m - 9 == k)
                                                {
                                                    sw.WriteLine("M01");
                                                }

                                                //================================================================================円移動=================
                                                if (centerX == 9999.999 && centerY == 9999.999)     //円移動
                                                {
                                                    // Inside the straight-marker case, the 0.001 triple
                                                    // picks out the closing record from the last vertex
                                                    // back to vertex 0. Other straight records and the
                                                    // lead record go to the else branch.
                                                    if (arcAngle == 0.001 && arcRadius == 0.001 && arcEndAngle == 0.001)
                                                    {
                                                        // In direction 1, the closing record ends at vertex
                                                        // 0. With WireCutMode at 2, nothing is written for
                                                        // it, so the cut stops at the last vertex.
                                                        if (direction == 1)
                                                        {
                                                            if (endX == 0 && endY == 0)
                                                            {
                                                            }
                                                            else
                                                            {
                                                                if (WireCutMode == 1)
                                                                {
                                                                    if (ni == 1)           //先頭の円移動
                                                                    {
                                                                        sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                    }
                                                                    else
                                                                    {
                                                                        if (compensation == 0)
                                                                        {
                                                                            sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                        }
                                                                        if (compensation == 1)
                                                                        {
                                                                            sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                        }
                                                                        if (compensation == 2)
                                                                        {
                                                                            sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                        }

                                                                        ni = 1;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // In direction 2, the closing record is the first
                                                            // one handled after the skipped lead record, and
                                                            // after the swap its end is the last vertex. Both
                                                            // paths below write a G01 there, carrying the
                                                            // compensation code while ni is not yet 1.
                                                            if (endX == 0 && endY == 0)
                                                            {
                                                                if (ni == 1)           //先頭の円移動
                                                                {
                                                                    sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                }
                                                                else
                                                                {
                                                                    if (compensation == 0)
                                                                    {
                                                                        sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                    }
                                                                    if (compensation == 1)
                                                                    {
                                                                        sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                    }
                                                                    if (compensation == 2)
                                                                    {
                                                                        sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                    }

                                                                    ni = 1;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (WireCutMode == 2)
                                                                {
                                                                    if (ni == 1)           //先頭の円移動
                                                                    {
                                                                        sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                    }
                                                                    else
                                                                    {
                                                                        if (compensation == 0)
                                                                        {
                                                                            sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                        }
                                                                        if (compensation == 1)
                                                                        {
                                                                            sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                        }
                                                                        if (compensation == 2)
                                                                        {
                                                                            sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                        }
                                                                        ni = 1;
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    if (ni != 0)           //先頭の円移動
                                                                    {
                                                                        sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (startX - Origin.X), (startY - Origin.Y));
                                                                    }
                                                                    else
                                                                    {
                                                                        if (compensation == 0)
                                                                        {
                                                                            sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (startX - Origin.X), (startY - Origin.Y));
                                                                        }
                                                                        if (compensation == 1)
                                                                        {
                                                                            sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (startX - Origin.X), (startY - Origin.Y));
                                                                        }
                                                                        if (compensation == 2)
                                                                        {
                                                                            sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (startX - Origin.X), (startY - Origin.Y));
                                                                        }

                                                                        ni = 1;
                                                                    }

                                                                    sw.WriteLine("X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //==========================個人版==========================
                                                        if (ni == 1)           //先頭の円移動
                                                        {
                                                            // Plain straight records, and the direction 1 lead
                                                            // record, become a G01 to the end point. While ni is
                                                            // not 1, the G01 carries G40, G41 or G42 instead,
                                                            // and ni is set to 1.
                                                            sw.WriteLine("G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                        }
                                                        else
                                                        {
                                                            // compensation was limited to 0, 1 or 2, so exactly
                                                            // one of these three lines is written.
                                                            if (compensation == 0)
                                                            {
                                                                sw.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                            }
                                                            if (compensation == 1)
                                                            {
                                                                sw.WriteLine("G41G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                            }
                                                            if (compensation == 2)
                                                            {
                                                                sw.WriteLine("G42G01X{0:0.000}Y{1:0.000}", (endX - Origin.X), (endY - Origin.Y));
                                                            }

                                                            ni = 1;
                                                        }
                                                    }

                                                    // Straight moves leave the end in mx2 and my2.
                                                    // Nothing reads them before the next record
                                                    // overwrites or swaps them.
                                                    mx2 = endX;
                                                    my2 = endY;

                                                }
                                                else
                                                {
                                                    //================================================================================Arc移動=================
                                                    Point2d forwardEnd = Polar2Points(new Point2d(centerX, centerY), arcAngle + arcEndAngle, arcRadius);
                                                    // forwardEnd and reverseEnd come from Polar2Points
                                                    // on the centre at the stored radius, with angles
                                                    // arcAngle plus and minus arcEndAngle. A 0.1 window
                                                    // test against them picks G03 or G02.
                                                    Point2d reverseEnd = Polar2Points(new Point2d(centerX, centerY), arcAngle - arcEndAngle, arcRadius);

                                                    if (direction == 1)
                                                    {
                                                        // Direction 1: when the end lies within 0.1 of
                                                        // forwardEnd in both X and Y, the arc is written as
                                                        // G03; otherwise it is written as G02. For example,
                                                        // forwardEnd 10.00,5.00 and end 10.05,4.96 pass the
                                                        // test.
                                                        if (endX > forwardEnd.X - 0.1 && endX < forwardEnd.X + 0.1 && endY > forwardEnd.Y - 0.1 && endY < forwardEnd.Y + 0.1)
                                                        {
                                                            sw.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (endX - Origin.X), (endY - Origin.Y), (centerX - startX), (centerY - startY));
                                                            mx2 = endX;
                                                            my2 = endY;
                                                        }
                                                        else
                                                        {
                                                            sw.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (endX - Origin.X), (endY - Origin.Y), (centerX - startX), (centerY - startY));
                                                            mx2 = endX;
                                                            my2 = endY;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (startX > reverseEnd.X - 0.1 && startX < reverseEnd.X + 0.1 && startY > reverseEnd.Y - 0.1 && startY < reverseEnd.Y + 0.1)
                                                        {
                                                            sw.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (endX - Origin.X), (endY - Origin.Y), (centerX - startX), (centerY - startY));
                                                            mx2 = endX;
                                                            my2 = endY;
                                                        }
                                                        else
                                                        {
                                                            sw.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (endX - Origin.X), (endY - Origin.Y), (centerX - startX), (centerY - startY));
                                                            mx2 = endX;
                                                            my2 = endY;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Cancels compensation after the outline's last move and
                                    // before the tail condition file.
                                    sw.WriteLine("G40");




                                    ed.WriteMessage("\nﾜｲﾔｶｯﾄ終了条件を選択");
                                    // The tail condition file is copied in the same way as the
                                    // head file. Cancelling or choosing a missing file skips it
                                    // without stopping the command.
                                    PromptFileNameResult tailFileResult = ed.GetFileNameForOpen("ﾜｲﾔｶｯﾄ終了条件を選択");

                                    if (tailFileResult.Status == PromptStatus.OK)
                                    {
                                        if (System.IO.File.Exists(tailFileResult.StringResult))
                                        {
                                            using (System.IO.StreamReader reader = new System.IO.StreamReader(tailFileResult.StringResult))
                                            {
                                                string readVal;
                                                while ((readVal = reader.ReadLine()) != null)
                                                {
                                                    sw.WriteLine(readVal);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", tailFileResult.Status);
                                    }
                                }

                                // Clears the copy before the next outline. output is cleared when
                                // the next record pass starts.
                                outputb.Clear();
                                PromptEntityOptions nextEntityOptions = new PromptEntityOptions("\nポリラインを選択:");
                                // The next pick drives the while condition: an OK pick of another
                                // LWPOLYLINE repeats the outline steps, and anything else ends the
                                // loop.
                                result = ed.GetEntity(nextEntityOptions);
                            }
                        }

                        //==========================個人版==========================

                        sw.WriteLine("M02");
                        // Written once, after the last outline: M02, then %, after which the
                        // writer is closed.
                        sw.WriteLine("%");
                        sw.Close();
                    }
                }
                // These closing messages appear whenever the trial check passed and the command
                // was not ended by a return, including when the output file prompt did not return
                // OK.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-WED1");
                ed.WriteMessage("\n終了します");
            }
            else
            {
                // Reached only when the trial check fails. A message box is shown, and nothing is
                // prompted or written.
                MessageBox.Show("体験期限が過ぎました", "体験版");
                return;
            }


        }
    }
}
