/*
 * Turns open lightweight polylines into an NC wire-cut program, written as text lines to a file
 * the user chooses. After the user picks an origin, an output file, a compensation code and a
 * polyline, each polyline is read twice. The first pass labels vertex 0 with an A. The second pass
 * builds one nine-field text record per vertex, plus a lead record for the entry move. For the
 * reverse direction the records are reversed field by field. They are then parsed back nine fields
 * at a time into G00, G01, G02 and G03 moves relative to the origin, framed by head and tail
 * snippets copied from files. All state is in local variables of one method that are shared across
 * the passes and across polylines, so the order of the steps matters.
 */
using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GrxCAD.Geometry;
using GrxCAD.Runtime;
using System.IO;
using GrxCAD.EditorInput;
using System;

namespace selrenex{ 
    public partial class CuttingPathPlugin:Form1{
        /// <summary>
        /// Registered as the NC-WED1 command. The prompts come in a fixed order: origin, output
        /// file, compensation, polyline, then for each polyline the direction, the start point and
        /// the head and tail condition files. A cancel at the early prompts returns at once. A
        /// cancel or bad value at the direction or start prompt only leaves the polyline loop, so
        /// the M02 and % footer is still written to the file.
        /// </summary>
        [CommandMethod("NC-WED1")]
        public void GenerateOpenWireCut()
        {
            new Form5();
            // Form6 is the confirmation dialog. It is shown only when the chosen output file
            // already exists, and it receives the file name through testData111 before it is
            // shown.
            Form6 form6 = new Form6();
            double startX = 0.0;
            double startY = 0.0;
            double nextX = 0.0;
            double nextY = 0.0;
            // The to, from, center and record variables hold the fields of the record being
            // parsed. startX and startY hold the picked start point. lastX, lastY, arcPrevX,
            // arcPrevY, firstX and firstY carry vertex positions from one loop iteration to the
            // next, and from the first polyline pass into the second.
            double toX = 0.0;
            double fromX = 0.0;
            double centerX = 0.0;
            double polylineZ = 0.0;
            double toY = 0.0;
            double fromY = 0.0;
            double centerY = 0.0;
            double recordAngle = 0.0;
            double recordRadius = 0.0;
            double segmentAngle = 0.0;
            double segmentEndAngle = 0.0;
            double recordEndAngle = 0.0;
            // fieldIndex is the slot, 0 to 8, of the next field to parse. It is declared outside
            // the polyline loop and never reset. It stays in step because every record, the lead
            // record included, has exactly nine fields, so fieldIndex is back at 0 after each
            // polyline.
            int fieldIndex = 0;
            int leadState = 0;
            // headerWritten makes the % G90 G92 G00 header appear once per output file, even when
            // several polylines are cut into it. compensation keeps the 0, 1 or 2 chosen at the
            // prompt and selects the G40, G41 or G42 prefix.
            int headerWritten = 0;
            int compensation = 0;
            double lastX = 0.0;
            double lastY = 0.0;
            double arcPrevX = 0.0;
            double arcPrevY = 0.0;
            double firstX = 0.0;
            double firstY = 0.0;
            int firstVertexDone = 0;
            // arcCount decides which of the two near-identical vertex branches runs. After it is
            // reset to zero, only the first vertex handled takes the branch that stores arcPrevX
            // and arcPrevY and increments it. Every later vertex takes the other branch.
            int arcCount = 0;
            int recordCount = 0;
            int recordIndex = 0;
            int direction = 0;
            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            Database commandDatabase = document.Database;
            Editor editor = document.Editor;
            Point3d origin;
            // During the write pass segmentRecords gathers the per-vertex records. allRecords then
            // holds the lead record followed by those records, and it is copied back into
            // segmentRecords, which is the list the parser reads.
            System.Collections.Generic.List<string> allRecords = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<string> segmentRecords = new System.Collections.Generic.List<string>();
            // The command body runs only when the current year and month equal one of the two
            // fixed pairs tested below. In any other month trialActive stays 0 and only the expiry
            // message box is shown.
            DateTime now = DateTime.Now;
            int year = now.Year;
            int month = now.Month;
            int trialActive = 0;
            if (year == 2025 && month == 1 && trialActive == 0)
                trialActive = 1;
            if (year == 2025 && month == 2 && trialActive == 0)
                trialActive = 1;
            if (trialActive == 1)
            {

                // The origin is picked inside its own transaction. origin is assigned only on the
                // OK path and every other status returns, so origin is always set before the
                // output lines subtract it from each coordinate.
                using (Transaction transaction = database.TransactionManager.StartTransaction())
                {
                    editor.WriteMessage("\n開形状のワイヤカット加工プログラム");
                    PromptPointResult originResult = editor.GetPoint(new PromptPointOptions("\n原点ポイント: "));
                    if (originResult.Status == PromptStatus.OK)
                    {
                        editor.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", originResult.Value.X, originResult.Value.Y, originResult.Value.Z);
                        // The buffer is command-line input passed to acedCmd. It sets OSNAP to
                        // none and then runs TEXT at the picked point, with 5 and 0 answering the
                        // height and rotation prompts and O as the text, so the origin gets a
                        // label in the drawing.
                        using (ResultBuffer resultBuffer = new ResultBuffer())
                        {
                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "osnap"));
                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "none"));
                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "text"));
                            resultBuffer.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(originResult.Value.X, originResult.Value.Y)));
                            resultBuffer.Add(new TypedValue((int)LispDataType.Double, 5));
                            resultBuffer.Add(new TypedValue((int)LispDataType.Double, 0));
                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "O"));

                            acedCmd(resultBuffer.ResbufObject);
                        }
                        transaction.Commit();
                        // Every X and Y later written to the NC file is relative to this point.
                        // For example, a drawing point (150, 80) with origin (100, 50) is written
                        // as X50.000Y30.000.
                        origin = originResult.Value;
                    }
                    else
                    {
                        editor.WriteMessage("\nステータス {0}", originResult.Status);
                        return;
                    }


                }

                editor.SelectImplied();
                // The output path comes from an open-file dialog. StreamWriter later replaces any
                // existing content at that path, so an existing file is first confirmed through
                // Form6.
                PromptFileNameResult ncFileResult = editor.GetFileNameForOpen("NCデータ作成ファイルを記入");
                editor.WriteMessage("\nﾌｧｲﾙ名： {0}", ncFileResult.StringResult);
                form6.testData111 = ncFileResult.StringResult;
                // The && short-circuits, so Form6 is shown only if the file exists. A Cancel
                // result ends the command without writing anything. Any other result, or a file
                // that does not exist yet, goes on. If the file prompt itself was not OK, the
                // Status check below skips straight to the closing messages.
                if (File.Exists(ncFileResult.StringResult) && Application.ShowModalDialog(form6) == System.Windows.Forms.DialogResult.Cancel)
                {
                    editor.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                    form6.Dispose();
                }
                else
                {
                    form6.Dispose();
                    if (ncFileResult.Status == PromptStatus.OK)
                    {
                        editor.WriteMessage("\n結果は {0} です", ncFileResult.StringResult);
                        // Tool radius compensation is entered as a number and truncated to int.
                        // Only 0, 1 and 2 produce G40/G41/G42 prefixes later. Any other value
                        // ends the command.
                        PromptDoubleOptions compensationOptions = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                        PromptDoubleResult compensationResult = editor.GetDouble(compensationOptions);
                        if (compensationResult.Status == PromptStatus.OK)
                        {
                            editor.WriteMessage("\n工具径補正は{0}", compensationResult.Value);
                            // The cast truncates toward zero before the range check. For example,
                            // 1.9 becomes 1 (G41) and -0.5 becomes 0 (G40), while 3.2 becomes 3
                            // and is rejected.
                            compensation = (int)compensationResult.Value;
                        }
                        else
                        {
                            editor.WriteMessage("\nステータス {0}", compensationResult.Status);
                            return;
                        }
                        if (compensation < 0 || compensation > 2)
                        {
                            editor.WriteMessage("\n入力値が範囲外です、中断します");
                            return;
                        }
                        PromptEntityOptions entityOptions = new PromptEntityOptions("\nポリラインを選択:");
                        // Only the DXF name LWPOLYLINE is accepted. Any other entity, including an
                        // old-style POLYLINE, ends the command before the output file is created.
                        PromptEntityResult entityResult = editor.GetEntity(entityOptions);
                        if (entityResult.Status != PromptStatus.OK)
                        {
                            editor.WriteMessage("\nステータス {0}", entityResult.Status);
                            return;
                        }

                        editor.WriteMessage("\n図形は: {0}", entityResult.ObjectId.ObjectClass.DxfName);

                        if (entityResult.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                        {
                            editor.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                            return;
                        }
                        // One writer serves every polyline picked in the loop, so their programs
                        // are appended to one file in pick order. The using block closes the file
                        // even when a return inside the loop leaves early.
                        using (StreamWriter writer = new StreamWriter(ncFileResult.StringResult))
                        {
                            // The loop runs while the latest pick is a lightweight polyline.
                            // Picking anything else, or cancelling, ends it quietly and goes on to
                            // the footer.
                            while (entityResult.Status == PromptStatus.OK && entityResult.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                            {
                                // The first pass leaves firstX, firstY and polylineZ at vertex 0,
                                // which is where the A label goes. It also leaves lastX, lastY and
                                // arcCount behind. The allRecords it builds is cleared at the
                                // start of the write pass, which rebuilds the records from
                                // scratch.
                                using (Transaction readTransaction = database.TransactionManager.StartTransaction())
                                {
                                    PromptEntityResult currentEntity = entityResult;
                                    Polyline polyline = readTransaction.GetObject(currentEntity.ObjectId, OpenMode.ForRead) as Polyline;

                                    firstVertexDone = 0;
                                    // UpgradeOpen is needed to change the colour because the
                                    // polyline was opened for read. DowngradeOpen returns it to
                                    // read mode before its vertices are read. Colour index 3 is
                                    // the colour left on every polyline that was processed.
                                    polyline.UpgradeOpen();
                                    polyline.ColorIndex = 3;
                                    polyline.DowngradeOpen();

                                    if (polyline != null)
                                    {
                                        // Every vertex, the last one included, gives one
                                        // nine-field record. The record holds the to point (the
                                        // next vertex, or arcPrevX and arcPrevY for the last
                                        // vertex) and the from point (this vertex). Then comes
                                        // either the line marker with three fillers, or the arc
                                        // centre, angle, radius and end angle.
                                        for (int vertexIndex = 0; vertexIndex <= polyline.NumberOfVertices - 1; ++vertexIndex)
                                        {
                                            if (firstVertexDone == 0)
                                            {
                                                firstX = polyline.GetPoint3dAt(vertexIndex).X;
                                                firstY = polyline.GetPoint3dAt(vertexIndex).Y;
                                                polylineZ = polyline.GetPoint3dAt(vertexIndex).Z;
                                                polyline.GetPoint3dAt(vertexIndex + 1);
                                                firstVertexDone = 1;
                                            }
                                            polyline.GetSegmentType(vertexIndex);
                                            if (arcCount != 0)
                                            {
                                                // For the last vertex there is no next vertex, so
                                                // the vertex itself is used as the following point.
                                                if (vertexIndex == polyline.NumberOfVertices - 1)
                                                {
                                                    nextX = polyline.GetPoint3dAt(vertexIndex).X;
                                                    nextY = polyline.GetPoint3dAt(vertexIndex).Y;
                                                }
                                                else
                                                {
                                                    nextX = polyline.GetPoint3dAt(vertexIndex + 1).X;
                                                    nextY = polyline.GetPoint3dAt(vertexIndex + 1).Y;
                                                }
                                                // The arc at this vertex supplies the centre, radius
                                                // and end angle. Angles are measured from the
                                                // direction toward the point that Polar2Points
                                                // returns for angle 0 at distance 10 from the
                                                // centre.
                                                CircularArc3d arc = polyline.GetArcSegmentAt(vertexIndex);
                                                Point2d center = new Point2d(arc.Center.X, arc.Center.Y);
                                                Point2d referencePoint = Polar2Points(center, 0.0, 10.0);
                                                Point2d previousPoint = new Point2d(lastX, lastY);
                                                Point2d followingPoint = new Point2d(nextX, nextY);
                                                Polar2Points(center, 0.0, 10.0);
                                                Vector2d referenceVector = center.GetVectorTo(referencePoint);
                                                // lastX and lastY were set at the end of the
                                                // previous iteration to this vertex, so this branch
                                                // starts the angle at the same point as the branch
                                                // that reads the vertex directly.
                                                Vector2d startVector = center.GetVectorTo(previousPoint);
                                                Vector2d endVector;
                                                if (vertexIndex == polyline.NumberOfVertices - 1)
                                                    endVector = center.GetVectorTo(new Point2d(arcPrevX, arcPrevY));
                                                else
                                                    endVector = center.GetVectorTo(followingPoint);
                                                // GetAngleTo gives an unsigned angle, so the side is
                                                // taken from offsetY. When the start point lies on
                                                // or below the centre, both angles become 6.28318
                                                // minus themselves. For example, 1.571 with offsetY
                                                // of -2 becomes 4.712.
                                                segmentAngle = referenceVector.GetAngleTo(startVector);
                                                segmentEndAngle = referenceVector.GetAngleTo(endVector);
                                                double offsetY = lastY - arc.Center.Y;
                                                if (offsetY <= 0.0)
                                                {
                                                    segmentAngle = 6.28318 - segmentAngle;
                                                    segmentEndAngle = 6.28318 - segmentEndAngle;
                                                }
                                                // For a start point above the centre, an angle over
                                                // 3.14159 is folded back the same way.
                                                if (offsetY > 0.0 && segmentAngle > 3.14159)
                                                {
                                                    segmentAngle = 6.28318 - segmentAngle;
                                                    segmentEndAngle = 6.28318 - segmentEndAngle;
                                                }
                                                Polar2Points(center, segmentAngle + arc.EndAngle, arc.Radius);
                                                // An arc segment that comes back with radius 1
                                                // around 0,0 is written as a line record. The centre
                                                // slots get 9999.999, which the parser tests to
                                                // choose a straight move over G02 or G03.
                                                if (arc.Radius == 1.0 && arc.Center.X == 0.0 && arc.Center.Y == 0.0)
                                                {
                                                    if (vertexIndex == polyline.NumberOfVertices - 1)
                                                    {
                                                        allRecords.Add(arcPrevX.ToString("0.000"));
                                                        allRecords.Add(arcPrevY.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        allRecords.Add(polyline.GetPoint3dAt(vertexIndex + 1).X.ToString("0.000"));
                                                        allRecords.Add(polyline.GetPoint3dAt(vertexIndex + 1).Y.ToString("0.000"));
                                                    }
                                                    allRecords.Add(polyline.GetPoint3dAt(vertexIndex).X.ToString("0.000"));
                                                    allRecords.Add(polyline.GetPoint3dAt(vertexIndex).Y.ToString("0.000"));
                                                    // These two 9999.999 values fill the centre-X and
                                                    // centre-Y slots. In the parser, exactly this pair
                                                    // sends the record to the straight-move branch.
                                                    allRecords.Add("9999.999");
                                                    allRecords.Add("9999.999");
                                                    // Only the last vertex gets 0.001 in the angle,
                                                    // radius and end-angle slots. The parser reads all
                                                    // three as 0.001 to recognise this as the closing
                                                    // record, while 0.000 marks an ordinary line.
                                                    if (vertexIndex == polyline.NumberOfVertices - 1)
                                                    {
                                                        allRecords.Add("0.001");
                                                        allRecords.Add("0.001");
                                                        allRecords.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        allRecords.Add("0.000");
                                                        allRecords.Add("0.000");
                                                        allRecords.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    // An arc record stores, in order, the to point, the
                                                    // from point, the centre, the folded start angle,
                                                    // the radius and the arc's own end angle. The parser
                                                    // later rebuilds the arc end from the angle, end
                                                    // angle, radius and centre to choose G02 or G03.
                                                    if (vertexIndex == polyline.NumberOfVertices - 1)
                                                    {
                                                        allRecords.Add(arcPrevX.ToString("0.000"));
                                                        allRecords.Add(arcPrevY.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        allRecords.Add(polyline.GetPoint3dAt(vertexIndex + 1).X.ToString("0.000"));
                                                        allRecords.Add(polyline.GetPoint3dAt(vertexIndex + 1).Y.ToString("0.000"));
                                                    }
                                                    allRecords.Add(polyline.GetPoint3dAt(vertexIndex).X.ToString("0.000"));
                                                    allRecords.Add(polyline.GetPoint3dAt(vertexIndex).Y.ToString("0.000"));
                                                    allRecords.Add(arc.Center.X.ToString("0.000"));
                                                    allRecords.Add(arc.Center.Y.ToString("0.000"));
                                                    allRecords.Add(segmentAngle.ToString("0.000"));
                                                    allRecords.Add(arc.Radius.ToString("0.000"));
                                                    allRecords.Add(arc.EndAngle.ToString("0.000"));
                                                }
                                            }
                                            else
                                            {
                                                // This branch runs only for the first vertex handled
                                                // after arcCount was zero. It measures the start
                                                // angle from the vertex itself, because lastX and
                                                // lastY do not yet point at this vertex.
                                                CircularArc3d arc = polyline.GetArcSegmentAt(vertexIndex);
                                                Point2d center = new Point2d(arc.Center.X, arc.Center.Y);
                                                Point2d referencePoint = Polar2Points(center, 0.0, 10.0);
                                                Vector2d referenceVector = center.GetVectorTo(referencePoint);
                                                Vector2d startVector = center.GetVectorTo(new Point2d(polyline.GetPoint3dAt(vertexIndex).X, polyline.GetPoint3dAt(vertexIndex).Y));
                                                Vector2d endVector;
                                                if (vertexIndex == polyline.NumberOfVertices - 1)
                                                    endVector = center.GetVectorTo(new Point2d(arcPrevX, arcPrevY));
                                                else
                                                    endVector = center.GetVectorTo(new Point2d(polyline.GetPoint3dAt(vertexIndex + 1).X, polyline.GetPoint3dAt(vertexIndex + 1).Y));
                                                segmentAngle = referenceVector.GetAngleTo(startVector);
                                                segmentEndAngle = referenceVector.GetAngleTo(endVector);
                                                double offsetY = polyline.GetPoint3dAt(vertexIndex).Y - arc.Center.Y;
                                                if (offsetY <= 0.0)
                                                {
                                                    segmentAngle = 6.28318 - segmentAngle;
                                                    segmentEndAngle = 6.28318 - segmentEndAngle;
                                                }
                                                if (offsetY > 0.0 && segmentAngle > 3.14159)
                                                {
                                                    segmentAngle = 6.28318 - segmentAngle;
                                                    segmentEndAngle = 6.28318 - segmentEndAngle;
                                                }
                                                Polar2Points(center, segmentAngle + arc.EndAngle, arc.Radius);
                                                if (arc.Radius == 1.0 && arc.Center.X == 0.0 && arc.Center.Y == 0.0)
                                                {
                                                    if (vertexIndex == polyline.NumberOfVertices - 1)
                                                    {
                                                        allRecords.Add(arcPrevX.ToString("0.000"));
                                                        allRecords.Add(arcPrevY.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        allRecords.Add(polyline.GetPoint3dAt(vertexIndex + 1).X.ToString("0.000"));
                                                        allRecords.Add(polyline.GetPoint3dAt(vertexIndex + 1).Y.ToString("0.000"));
                                                    }
                                                    allRecords.Add(polyline.GetPoint3dAt(vertexIndex).X.ToString("0.000"));
                                                    allRecords.Add(polyline.GetPoint3dAt(vertexIndex).Y.ToString("0.000"));
                                                    allRecords.Add("9999.999");
                                                    allRecords.Add("9999.999");
                                                    if (vertexIndex == polyline.NumberOfVertices - 1)
                                                    {
                                                        allRecords.Add("0.001");
                                                        allRecords.Add("0.001");
                                                        allRecords.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        allRecords.Add("0.000");
                                                        allRecords.Add("0.000");
                                                        allRecords.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    if (vertexIndex == polyline.NumberOfVertices - 1)
                                                    {
                                                        allRecords.Add(arcPrevX.ToString("0.000"));
                                                        allRecords.Add(arcPrevY.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        allRecords.Add(polyline.GetPoint3dAt(vertexIndex + 1).X.ToString("0.000"));
                                                        allRecords.Add(polyline.GetPoint3dAt(vertexIndex + 1).Y.ToString("0.000"));
                                                    }
                                                    allRecords.Add(polyline.GetPoint3dAt(vertexIndex).X.ToString("0.000"));
                                                    allRecords.Add(polyline.GetPoint3dAt(vertexIndex).Y.ToString("0.000"));
                                                    allRecords.Add(arc.Center.X.ToString("0.000"));
                                                    allRecords.Add(arc.Center.Y.ToString("0.000"));
                                                    allRecords.Add(segmentAngle.ToString("0.000"));
                                                    allRecords.Add(arc.Radius.ToString("0.000"));
                                                    allRecords.Add(arc.EndAngle.ToString("0.000"));
                                                }
                                                // arcPrevX and arcPrevY are set only here, so after
                                                // a reset they hold the first vertex handled. The
                                                // last vertex's record therefore uses that point as
                                                // its to point.
                                                arcPrevX = polyline.GetPoint3dAt(vertexIndex).X;
                                                arcPrevY = polyline.GetPoint3dAt(vertexIndex).Y;
                                                ++arcCount;
                                            }
                                            // lastX and lastY become the start of the next
                                            // segment. The last vertex has no next vertex, so it
                                            // points to itself.
                                            if (vertexIndex == polyline.NumberOfVertices - 1)
                                            {
                                                lastX = polyline.GetPoint3dAt(vertexIndex).X;
                                                lastY = polyline.GetPoint3dAt(vertexIndex).Y;
                                            }
                                            else
                                            {
                                                lastX = polyline.GetPoint3dAt(vertexIndex + 1).X;
                                                lastY = polyline.GetPoint3dAt(vertexIndex + 1).Y;
                                            }
                                        }
                                        leadState = 0;
                                        // The view is switched to top and an A label is placed at
                                        // vertex 0, at the polyline's elevation. This shows the
                                        // user which end the direction prompt means by the A
                                        // point.
                                        using (ResultBuffer resultBuffer = new ResultBuffer())
                                        {
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "_view"));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "_top"));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(firstX, firstY, polylineZ)));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Double, 5));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Double, 0));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "A"));

                                            acedCmd(resultBuffer.ResbufObject);
                                        }

                                        readTransaction.Commit();
                                    }
                                    // The direction and start point are asked in a separate
                                    // transaction after the first pass has committed. A break here
                                    // leaves the whole polyline loop.
                                    using (Transaction directionTransaction = commandDatabase.TransactionManager.StartTransaction())
                                    {
                                        // Direction is entered as a number and truncated. 1 means
                                        // cut starting at A and 2 the reverse-order branches below.
                                        // Any other value, like a cancel, ends the polyline loop.
                                        PromptDoubleOptions directionOptions = new PromptDoubleOptions("\n加工方向は < A点ｽﾀｰﾄ--1 or Aの逆端点からｽﾀｰﾄ--2 >:");
                                        PromptDoubleResult directionResult = editor.GetDouble(directionOptions);
                                        if (directionResult.Status == PromptStatus.OK)
                                        {
                                            // The value is truncated like the compensation value.
                                            // For example, 1.7 gives 1, and 2.0 or 2.4 give 2.
                                            direction = (int)directionResult.Value;
                                            editor.WriteMessage("\n加工方向は {0} です", directionResult.Value);
                                            // After the direction is accepted, U is sent as a
                                            // command.
                                            using (ResultBuffer resultBuffer = new ResultBuffer())
                                            {
                                                resultBuffer.Add(new TypedValue((int)LispDataType.Text, "U"));
                                                acedCmd(resultBuffer.ResbufObject);
                                            }
                                        }
                                        else
                                        {
                                            editor.WriteMessage("\nステータス {0}", directionResult.Status);
                                            break;
                                        }
                                        if (direction != 1 && direction != 2)
                                        {
                                            editor.WriteMessage("\n入力値が範囲外です、中断します");
                                            break;
                                        }
                                        PromptPointOptions startOptions = new PromptPointOptions("\nスタートポイントは: ");
                                        // The start point is where the wire begins. It becomes the
                                        // G00 target, offset by the origin, and gets an S label at
                                        // the polyline's elevation.
                                        PromptPointResult startResult = editor.GetPoint(startOptions);
                                        if (startResult.Status == PromptStatus.OK)
                                        {
                                            editor.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}", startResult.Value.X, startResult.Value.Y);
                                            startX = startResult.Value.X;
                                            startY = startResult.Value.Y;
                                        }
                                        else
                                        {
                                            editor.WriteMessage("\nステータス {0}", startResult.Status);
                                            break;
                                        }
                                        using (ResultBuffer resultBuffer = new ResultBuffer())
                                        {
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(startResult.Value.X, startResult.Value.Y, polylineZ)));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Double, 5));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Double, 0));
                                            resultBuffer.Add(new TypedValue((int)LispDataType.Text, "S"));

                                            acedCmd(resultBuffer.ResbufObject);
                                        }
                                        directionTransaction.Commit();
                                    }
                                    // The write pass re-reads the same ObjectId. The DXF check is
                                    // repeated, and returning here leaves through the writer's
                                    // using block.
                                    using (Transaction writeTransaction = commandDatabase.TransactionManager.StartTransaction())
                                    {
                                        // The reset of arcCount to 0 makes index 0 take the branch
                                        // that stores arcPrevX and arcPrevY. The last vertex's to
                                        // point is therefore vertex 0 in this pass.
                                        allRecords.Clear();
                                        firstVertexDone = 0;
                                        arcCount = 0;

                                        Polyline selectedPolyline = writeTransaction.GetObject(currentEntity.ObjectId, OpenMode.ForRead) as Polyline;
                                        editor.WriteMessage("\n図形は: {0}", selectedPolyline.ObjectId.ObjectClass.DxfName);
                                        if (selectedPolyline.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                                        {
                                            editor.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                            return;
                                        }
                                        selectedPolyline.UpgradeOpen();
                                        selectedPolyline.ColorIndex = 3;
                                        selectedPolyline.DowngradeOpen();

                                        if (currentEntity.Status == PromptStatus.OK)
                                        {
                                            // In the lead record the to point is vertex 0, and the
                                            // from point is firstX and firstY, which the first
                                            // pass left at vertex 0. It has the line marker and
                                            // zeros in the last three slots. Zeros, unlike 0.001,
                                            // send it to the ordinary line branch of the parser,
                                            // so it becomes the compensated G01 entry move from
                                            // the start point to vertex 0.
                                            if (direction == 1)
                                            {
                                                segmentRecords.Add(selectedPolyline.GetPoint3dAt(0).X.ToString("0.000"));
                                                segmentRecords.Add(selectedPolyline.GetPoint3dAt(0).Y.ToString("0.000"));
                                                segmentRecords.Add(firstX.ToString("0.000"));
                                                segmentRecords.Add(firstY.ToString("0.000"));
                                                segmentRecords.Add("9999.999");
                                                segmentRecords.Add("9999.999");
                                                segmentRecords.Add("0.000");
                                                segmentRecords.Add("0.000");
                                                segmentRecords.Add("0.000");
                                            }
                                            else
                                            {
                                                // For the other direction the lead record is written
                                                // already in reversed field order: end angle,
                                                // radius, angle, center Y, center X, from Y, from X,
                                                // to Y, to X. It sits in front of the segment
                                                // records, which are reversed separately below, so
                                                // it must already match the reversed parser layout.
                                                segmentRecords.Add("0.000");
                                                segmentRecords.Add("0.000");
                                                segmentRecords.Add("0.000");
                                                segmentRecords.Add("9999.999");
                                                segmentRecords.Add("9999.999");
                                                segmentRecords.Add(selectedPolyline.GetPoint3dAt(0).Y.ToString("0.000"));
                                                segmentRecords.Add(selectedPolyline.GetPoint3dAt(0).X.ToString("0.000"));
                                                segmentRecords.Add(firstY.ToString("0.000"));
                                                segmentRecords.Add(firstX.ToString("0.000"));
                                            }
                                            // The lead record goes into allRecords ahead of the
                                            // vertex records. segmentRecords is emptied so the
                                            // write loop below fills it with vertex records only.
                                            allRecords.AddRange(segmentRecords);
                                            segmentRecords.Clear();
                                            // This loop repeats the first pass but appends to
                                            // segmentRecords. It also updates firstX and firstY to
                                            // the current vertex on every index, so they end at
                                            // the last vertex.
                                            for (int index = 0; index <= selectedPolyline.NumberOfVertices - 1; ++index)
                                            {
                                                selectedPolyline.GetSegmentType(index);
                                                if (arcCount != 0)
                                                {
                                                    if (index == selectedPolyline.NumberOfVertices - 1)
                                                    {
                                                        nextX = selectedPolyline.GetPoint3dAt(index).X;
                                                        nextY = selectedPolyline.GetPoint3dAt(index).Y;
                                                    }
                                                    else
                                                    {
                                                        nextX = selectedPolyline.GetPoint3dAt(index + 1).X;
                                                        nextY = selectedPolyline.GetPoint3dAt(index + 1).Y;
                                                    }
                                                    CircularArc3d arc = selectedPolyline.GetArcSegmentAt(index);
                                                    Point2d center = new Point2d(arc.Center.X, arc.Center.Y);
                                                    Point2d referencePoint = Polar2Points(center, 0.0, 10.0);
                                                    Vector2d referenceVector = center.GetVectorTo(referencePoint);
                                                    Vector2d startVector = center.GetVectorTo(new Point2d(lastX, lastY));
                                                    Vector2d endVector;
                                                    if (index == selectedPolyline.NumberOfVertices - 1)
                                                        endVector = center.GetVectorTo(new Point2d(arcPrevX, arcPrevY));
                                                    else
                                                        endVector = center.GetVectorTo(new Point2d(nextX, nextY));
                                                    segmentAngle = referenceVector.GetAngleTo(startVector);
                                                    segmentEndAngle = referenceVector.GetAngleTo(endVector);
                                                    double offsetY = lastY - arc.Center.Y;
                                                    if (offsetY <= 0.0)
                                                    {
                                                        segmentAngle = 6.28318 - segmentAngle;
                                                        segmentEndAngle = 6.28318 - segmentEndAngle;
                                                    }
                                                    if (offsetY > 0.0 && segmentAngle > 3.14159)
                                                    {
                                                        segmentAngle = 6.28318 - segmentAngle;
                                                        segmentEndAngle = 6.28318 - segmentEndAngle;
                                                    }
                                                    Polar2Points(center, segmentAngle + arc.EndAngle, arc.Radius);
                                                    if (arc.Radius == 1.0 && arc.Center.X == 0.0 && arc.Center.Y == 0.0)
                                                    {
                                                        if (index == selectedPolyline.NumberOfVertices - 1)
                                                        {
                                                            segmentRecords.Add(arcPrevX.ToString("0.000"));
                                                            segmentRecords.Add(arcPrevY.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            segmentRecords.Add(selectedPolyline.GetPoint3dAt(index + 1).X.ToString("0.000"));
                                                            segmentRecords.Add(selectedPolyline.GetPoint3dAt(index + 1).Y.ToString("0.000"));
                                                        }
                                                        segmentRecords.Add(selectedPolyline.GetPoint3dAt(index).X.ToString("0.000"));
                                                        segmentRecords.Add(selectedPolyline.GetPoint3dAt(index).Y.ToString("0.000"));
                                                        segmentRecords.Add("9999.999");
                                                        segmentRecords.Add("9999.999");
                                                        if (index == selectedPolyline.NumberOfVertices - 1)
                                                        {
                                                            segmentRecords.Add("0.001");
                                                            segmentRecords.Add("0.001");
                                                            segmentRecords.Add("0.001");
                                                        }
                                                        else
                                                        {
                                                            segmentRecords.Add("0.000");
                                                            segmentRecords.Add("0.000");
                                                            segmentRecords.Add("0.000");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (index == selectedPolyline.NumberOfVertices - 1)
                                                        {
                                                            segmentRecords.Add(arcPrevX.ToString("0.000"));
                                                            segmentRecords.Add(arcPrevY.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            segmentRecords.Add(selectedPolyline.GetPoint3dAt(index + 1).X.ToString("0.000"));
                                                            segmentRecords.Add(selectedPolyline.GetPoint3dAt(index + 1).Y.ToString("0.000"));
                                                        }
                                                        segmentRecords.Add(selectedPolyline.GetPoint3dAt(index).X.ToString("0.000"));
                                                        segmentRecords.Add(selectedPolyline.GetPoint3dAt(index).Y.ToString("0.000"));
                                                        segmentRecords.Add(arc.Center.X.ToString("0.000"));
                                                        segmentRecords.Add(arc.Center.Y.ToString("0.000"));
                                                        segmentRecords.Add(segmentAngle.ToString("0.000"));
                                                        segmentRecords.Add(arc.Radius.ToString("0.000"));
                                                        segmentRecords.Add(arc.EndAngle.ToString("0.000"));
                                                    }
                                                    firstX = selectedPolyline.GetPoint3dAt(index).X;
                                                    firstY = selectedPolyline.GetPoint3dAt(index).Y;
                                                }
                                                else
                                                {
                                                    CircularArc3d arc = selectedPolyline.GetArcSegmentAt(index);
                                                    Point2d center = new Point2d(arc.Center.X, arc.Center.Y);
                                                    Point2d referencePoint = Polar2Points(center, 0.0, 10.0);
                                                    Vector2d referenceVector = center.GetVectorTo(referencePoint);
                                                    Vector2d startVector = center.GetVectorTo(new Point2d(selectedPolyline.GetPoint3dAt(index).X, selectedPolyline.GetPoint3dAt(index).Y));
                                                    Vector2d endVector;
                                                    if (index == selectedPolyline.NumberOfVertices - 1)
                                                        endVector = center.GetVectorTo(new Point2d(arcPrevX, arcPrevY));
                                                    else
                                                        endVector = center.GetVectorTo(new Point2d(selectedPolyline.GetPoint3dAt(index + 1).X, selectedPolyline.GetPoint3dAt(index + 1).Y));
                                                    segmentAngle = referenceVector.GetAngleTo(startVector);
                                                    segmentEndAngle = referenceVector.GetAngleTo(endVector);
                                                    double offsetY = selectedPolyline.GetPoint3dAt(index).Y - arc.Center.Y;
                                                    if (offsetY <= 0.0)
                                                    {
                                                        segmentAngle = 6.28318 - segmentAngle;
                                                        segmentEndAngle = 6.28318 - segmentEndAngle;
                                                    }
                                                    if (offsetY > 0.0 && segmentAngle > 3.14159)
                                                    {
                                                        segmentAngle = 6.28318 - segmentAngle;
                                                        segmentEndAngle = 6.28318 - segmentEndAngle;
                                                    }
                                                    Polar2Points(center, segmentAngle + arc.EndAngle, arc.Radius);
                                                    if (arc.Radius == 1.0 && arc.Center.X == 0.0 && arc.Center.Y == 0.0)
                                                    {
                                                        if (index == selectedPolyline.NumberOfVertices - 1)
                                                        {
                                                            segmentRecords.Add(arcPrevX.ToString("0.000"));
                                                            segmentRecords.Add(arcPrevY.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            segmentRecords.Add(selectedPolyline.GetPoint3dAt(index + 1).X.ToString("0.000"));
                                                            segmentRecords.Add(selectedPolyline.GetPoint3dAt(index + 1).Y.ToString("0.000"));
                                                        }
                                                        segmentRecords.Add(selectedPolyline.GetPoint3dAt(index).X.ToString("0.000"));
                                                        segmentRecords.Add(selectedPolyline.GetPoint3dAt(index).Y.ToString("0.000"));
                                                        segmentRecords.Add("9999.999");
                                                        segmentRecords.Add("9999.999");
                                                        if (index == selectedPolyline.NumberOfVertices - 1)
                                                        {
                                                            segmentRecords.Add("0.001");
                                                            segmentRecords.Add("0.001");
                                                            segmentRecords.Add("0.001");
                                                        }
                                                        else
                                                        {
                                                            segmentRecords.Add("0.000");
                                                            segmentRecords.Add("0.000");
                                                            segmentRecords.Add("0.000");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (index == selectedPolyline.NumberOfVertices - 1)
                                                        {
                                                            segmentRecords.Add(arcPrevX.ToString("0.000"));
                                                            segmentRecords.Add(arcPrevY.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            segmentRecords.Add(selectedPolyline.GetPoint3dAt(index + 1).X.ToString("0.000"));
                                                            segmentRecords.Add(selectedPolyline.GetPoint3dAt(index + 1).Y.ToString("0.000"));
                                                        }
                                                        segmentRecords.Add(selectedPolyline.GetPoint3dAt(index).X.ToString("0.000"));
                                                        segmentRecords.Add(selectedPolyline.GetPoint3dAt(index).Y.ToString("0.000"));
                                                        segmentRecords.Add(arc.Center.X.ToString("0.000"));
                                                        segmentRecords.Add(arc.Center.Y.ToString("0.000"));
                                                        segmentRecords.Add(segmentAngle.ToString("0.000"));
                                                        segmentRecords.Add(arc.Radius.ToString("0.000"));
                                                        segmentRecords.Add(arc.EndAngle.ToString("0.000"));
                                                    }
                                                    arcPrevX = selectedPolyline.GetPoint3dAt(index).X;
                                                    arcPrevY = selectedPolyline.GetPoint3dAt(index).Y;
                                                    ++arcCount;
                                                }
                                                if (index == selectedPolyline.NumberOfVertices - 1)
                                                {
                                                    lastX = selectedPolyline.GetPoint3dAt(index).X;
                                                    lastY = selectedPolyline.GetPoint3dAt(index).Y;
                                                }
                                                else
                                                {
                                                    lastX = selectedPolyline.GetPoint3dAt(index + 1).X;
                                                    lastY = selectedPolyline.GetPoint3dAt(index + 1).Y;
                                                }
                                                firstX = selectedPolyline.GetPoint3dAt(index).X;
                                                firstY = selectedPolyline.GetPoint3dAt(index).Y;
                                            }
                                            leadState = 0;
                                        }
                                        else
                                        {
                                            editor.WriteMessage("\nポリラインではありません");
                                            return;
                                        }
                                        // Reverse works on single fields. Record
                                        // [tx,ty,fx,fy,cx,cy,a,r,e] becomes
                                        // [e,r,a,cy,cx,fy,fx,ty,tx], and the last vertex's record
                                        // comes first. The lead record was added to allRecords
                                        // earlier, so it is not reversed and still sits in front.
                                        if (direction == 2)
                                            segmentRecords.Reverse();
                                        allRecords.AddRange(segmentRecords);
                                        segmentRecords.Clear();
                                        leadState = 0;
                                        segmentRecords.Clear();
                                        // The parser reads segmentRecords, which now holds
                                        // allRecords: the lead record first, then the vertex
                                        // records in forward or reversed order.
                                        segmentRecords.AddRange(allRecords);

                                        // recordCount counts fields, not records, of this
                                        // polyline. recordIndex below is reset the same way, so the
                                        // M01 test compares counts within one polyline.
                                        recordCount = 0;
                                        foreach (string record in segmentRecords)
                                            ++recordCount;

                                        // The header is written only before the first polyline in
                                        // the file. Later polylines start directly with their own
                                        // G00 rapid move.
                                        if (headerWritten == 0)
                                        {
                                            writer.WriteLine("%");
                                            writer.WriteLine("G90");
                                            writer.WriteLine("G92X0.Y0.");
                                            writer.WriteLine("G00X0.Y0.");
                                            headerWritten = 1;
                                        }
                                        // Alignment 0 adds no padding, and F3 gives three
                                        // decimals. For example, start (120.5, 40) with origin
                                        // (100, 20) is written as G00X20.500Y20.000.
                                        writer.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}", startX - origin.X, startY - origin.Y);
                                        editor.WriteMessage("\nﾜｲﾔｶｯﾄ先頭条件を選択");
                                        // The lines of the chosen head-condition file are copied
                                        // as they are, after the rapid move. If the file is
                                        // missing or the prompt is cancelled, this block is left
                                        // out, and a cancel only prints the status.
                                        PromptFileNameResult headFileResult = editor.GetFileNameForOpen("ﾜｲﾔｶｯﾄ先頭条件を選択");
                                        if (headFileResult.Status == PromptStatus.OK)
                                        {
                                            if (File.Exists(headFileResult.StringResult))
                                            {
                                                using (StreamReader reader = new StreamReader(headFileResult.StringResult))
                                                {
                                                    string line;
                                                    while ((line = reader.ReadLine()) != null)
                                                        writer.WriteLine(line);
                                                }
                                            }
                                        }
                                        else
                                            editor.WriteMessage("\nステータス {0}", headFileResult.Status);
                                        // leadMode is fixed at 2 here, so the leadMode == 1 tests
                                        // do not change leadState. The 0.001 closing record in
                                        // direction 1 then writes nothing.
                                        int leadMode = 2;
                                        lastX = 999.0;
                                        lastY = 999.0;
                                        // leadDone tracks the prefix for one polyline. 0 means no
                                        // move has been written yet, 2 means the reversed lead
                                        // record was consumed, and 1 means the G40, G41 or G42
                                        // prefix has been written.
                                        int leadDone = 0;
                                        if (leadMode == 2)
                                            leadState = 0;
                                        if (leadMode == 1 && leadState == 1)
                                            leadState = 2;
                                        if (leadMode == 1 && leadState == 3)
                                            leadState = 2;
                                        leadDone = 0;
                                        // For direction 1 the 9 fields of the lead record are
                                        // taken off the count used by the M01 test.
                                        if (direction == 1)
                                            recordCount -= 9;
                                        recordIndex = 0;
                                        foreach (string record in segmentRecords)
                                        {
                                            // recordIndex counts fields, so at the end of every
                                            // record it is a multiple of 9.
                                            ++recordIndex;
                                            if (fieldIndex == 0)
                                            {
                                                // Each field slot maps to a different variable
                                                // depending on direction. This mirrors the field
                                                // order inverted by the Reverse call above, so all
                                                // variables end up with the same meaning in both
                                                // directions.
                                                if (direction == 1)
                                                    toX = double.Parse(record);
                                                else
                                                    recordEndAngle = double.Parse(record);
                                                fieldIndex = 1;
                                            }
                                            else if (fieldIndex == 1)
                                            {
                                                if (direction == 1)
                                                    toY = double.Parse(record);
                                                else
                                                    recordRadius = double.Parse(record);
                                                fieldIndex = 2;
                                            }
                                            else if (fieldIndex == 2)
                                            {
                                                if (direction == 1)
                                                    fromX = double.Parse(record);
                                                else
                                                    recordAngle = double.Parse(record);
                                                fieldIndex = 3;
                                            }
                                            else if (fieldIndex == 3)
                                            {
                                                if (direction == 1)
                                                    fromY = double.Parse(record);
                                                else
                                                    centerY = double.Parse(record);
                                                fieldIndex = 4;
                                            }
                                            else if (fieldIndex == 4)
                                            {
                                                centerX = double.Parse(record);
                                                fieldIndex = 5;
                                            }
                                            else if (fieldIndex == 5)
                                            {
                                                if (direction == 1)
                                                    centerY = double.Parse(record);
                                                else
                                                    fromY = double.Parse(record);
                                                fieldIndex = 6;
                                            }
                                            else if (fieldIndex == 6)
                                            {
                                                if (direction == 1)
                                                    recordAngle = double.Parse(record);
                                                else
                                                    fromX = double.Parse(record);
                                                fieldIndex = 7;
                                            }
                                            else if (fieldIndex == 7)
                                            {
                                                if (direction == 1)
                                                    recordRadius = double.Parse(record);
                                                else
                                                    toY = double.Parse(record);
                                                fieldIndex = 8;
                                            }
                                            else if (fieldIndex == 8)
                                            {
                                                if (direction == 1)
                                                    recordEndAngle = double.Parse(record);
                                                else
                                                    toX = double.Parse(record);
                                                fieldIndex = 0;
                                                // In reverse mode the first complete record is the
                                                // pre-reversed lead record. It is consumed without
                                                // output, and leadDone = 2 keeps the G40/G41/G42
                                                // prefix for the first move.
                                                if (leadDone == 0 && direction == 2)
                                                {
                                                    leadDone = 2;
                                                }
                                                else
                                                {
                                                    if (leadMode == 1 && leadState == 2)
                                                        leadState = 3;
                                                    // In direction 2 the to and from points swap, so the
                                                    // move runs from the record's original to point back
                                                    // to its from point. lastX and lastY serve only as
                                                    // temporaries here. For example, to (10,0) and from
                                                    // (20,0) become to (20,0) and from (10,0).
                                                    if (direction == 2)
                                                    {
                                                        lastX = fromX;
                                                        lastY = fromY;
                                                        fromX = toX;
                                                        fromY = toY;
                                                        toX = lastX;
                                                        toY = lastY;
                                                    }
                                                    else
                                                    {
                                                        lastX = toX;
                                                        lastY = toY;
                                                    }
                                                    // M01 is written before the move of the record that
                                                    // matches, not after it.
                                                    if (recordCount - 9 == recordIndex)
                                                        writer.WriteLine("M01");
                                                    // Both centre slots being 9999.999 marks a straight
                                                    // segment. Values read back from "9999.999" equal
                                                    // the literal, so the equality test holds.
                                                    if (centerX == 9999.999 && centerY == 9999.999)
                                                    {
                                                        // The 0.001 triple marks the closing record, whose
                                                        // original to point is vertex 0 and from point is
                                                        // the last vertex. In direction 1, with leadMode
                                                        // fixed at 2, it writes nothing. In direction 2 it
                                                        // is the first record after the lead record. After
                                                        // the swap its to point is the last vertex, so it
                                                        // becomes the prefixed G01 entry move to the far
                                                        // end.
                                                        if (recordAngle == 0.001 && recordRadius == 0.001 && recordEndAngle == 0.001)
                                                        {
                                                            if (direction == 1)
                                                            {
                                                                if ((toX != 0.0 || toY != 0.0) && leadMode == 1)
                                                                {
                                                                    if (leadDone == 1)
                                                                        writer.WriteLine("G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                    else
                                                                    {
                                                                        if (compensation == 0)
                                                                            writer.WriteLine("G40G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                        if (compensation == 1)
                                                                            writer.WriteLine("G41G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                        if (compensation == 2)
                                                                            writer.WriteLine("G42G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                        leadDone = 1;
                                                                    }
                                                                }
                                                            }
                                                            else if (toX == 0.0 && toY == 0.0)
                                                            {
                                                                if (leadDone == 1)
                                                                    writer.WriteLine("G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                else
                                                                {
                                                                    if (compensation == 0)
                                                                        writer.WriteLine("G40G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                    if (compensation == 1)
                                                                        writer.WriteLine("G41G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                    if (compensation == 2)
                                                                        writer.WriteLine("G42G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                    leadDone = 1;
                                                                }
                                                            }
                                                            else if (leadMode == 2)
                                                            {
                                                                if (leadDone == 1)
                                                                    writer.WriteLine("G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                else
                                                                {
                                                                    if (compensation == 0)
                                                                        writer.WriteLine("G40G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                    if (compensation == 1)
                                                                        writer.WriteLine("G41G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                    if (compensation == 2)
                                                                        writer.WriteLine("G42G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                                    leadDone = 1;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (leadDone != 0)
                                                                    writer.WriteLine("G01X{0:0.000}Y{1:0.000}", fromX - origin.X, fromY - origin.Y);
                                                                else
                                                                {
                                                                    if (compensation == 0)
                                                                        writer.WriteLine("G40G01X{0:0.000}Y{1:0.000}", fromX - origin.X, fromY - origin.Y);
                                                                    if (compensation == 1)
                                                                        writer.WriteLine("G41G01X{0:0.000}Y{1:0.000}", fromX - origin.X, fromY - origin.Y);
                                                                    if (compensation == 2)
                                                                        writer.WriteLine("G42G01X{0:0.000}Y{1:0.000}", fromX - origin.X, fromY - origin.Y);
                                                                    leadDone = 1;
                                                                }
                                                                writer.WriteLine("X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                            }
                                                        }
                                                        else if (leadDone == 1)
                                                            writer.WriteLine("G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                        else
                                                        {
                                                            if (compensation == 0)
                                                                writer.WriteLine("G40G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                            if (compensation == 1)
                                                                writer.WriteLine("G41G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                            if (compensation == 2)
                                                                writer.WriteLine("G42G01X{0:0.000}Y{1:0.000}", toX - origin.X, toY - origin.Y);
                                                            leadDone = 1;
                                                        }
                                                        lastX = toX;
                                                        lastY = toY;
                                                    }
                                                    else
                                                    {
                                                        // Two candidate arc ends are built by passing the
                                                        // centre and radius to Polar2Points, once with the
                                                        // start angle plus the end angle and once with the
                                                        // start angle minus the end angle. Direction 1 tests
                                                        // the first and direction 2 the second.
                                                        Point2d forwardEnd = Polar2Points(new Point2d(centerX, centerY), recordAngle + recordEndAngle, recordRadius);
                                                        Point2d reverseEnd = Polar2Points(new Point2d(centerX, centerY), recordAngle - recordEndAngle, recordRadius);
                                                        if (direction == 1)
                                                        {
                                                            // The to point must lie within 0.1 of forwardEnd on
                                                            // both axes for G03, and otherwise G02 is written.
                                                            // For example, forwardEnd (20.000, 5.000) and to
                                                            // (20.05, 4.96) give G03, while to (20.2, 5.0) gives
                                                            // G02.
                                                            if (toX > forwardEnd.X - 0.1 && toX < forwardEnd.X + 0.1 && toY > forwardEnd.Y - 0.1 && toY < forwardEnd.Y + 0.1)
                                                                writer.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", new object[4]
                                                                {
                                                                    toX - origin.X,
                                                                    toY - origin.Y,
                                                                    centerX - fromX,
                                                                    centerY - fromY
                                                                });
                                                            else
                                                                writer.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", new object[4]
                                                                {
                                                                    toX - origin.X,
                                                                    toY - origin.Y,
                                                                    centerX - fromX,
                                                                    centerY - fromY
                                                                });
                                                            lastX = toX;
                                                            lastY = toY;
                                                        }
                                                        else
                                                        {
                                                            // After the swap, fromX and fromY hold the record's
                                                            // original to point. That point is compared with
                                                            // reverseEnd to choose between G03 and G02.
                                                            if (fromX > reverseEnd.X - 0.1 && fromX < reverseEnd.X + 0.1 && fromY > reverseEnd.Y - 0.1 && fromY < reverseEnd.Y + 0.1)
                                                                writer.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", new object[4]
                                                                {
                                                                    toX - origin.X,
                                                                    toY - origin.Y,
                                                                    centerX - fromX,
                                                                    centerY - fromY
                                                                });
                                                            else
                                                                writer.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", new object[4]
                                                                {
                                                                    toX - origin.X,
                                                                    toY - origin.Y,
                                                                    centerX - fromX,
                                                                    centerY - fromY
                                                                });
                                                            lastX = toX;
                                                            lastY = toY;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // G40 closes each polyline's moves before the
                                        // tail-condition lines are copied, whichever compensation
                                        // was chosen.
                                        writer.WriteLine("G40");
                                        editor.WriteMessage("\nﾜｲﾔｶｯﾄ終了条件を選択");
                                        // The tail-condition file is copied in the same way as the
                                        // head file. If the file is missing or the prompt is
                                        // cancelled, it is left out.
                                        PromptFileNameResult tailFileResult = editor.GetFileNameForOpen("ﾜｲﾔｶｯﾄ終了条件を選択");
                                        if (tailFileResult.Status == PromptStatus.OK)
                                        {
                                            if (File.Exists(tailFileResult.StringResult))
                                            {
                                                using (StreamReader reader = new StreamReader(tailFileResult.StringResult))
                                                {
                                                    string line;
                                                    while ((line = reader.ReadLine()) != null)
                                                        writer.WriteLine(line);
                                                }
                                            }
                                        }
                                        else
                                            editor.WriteMessage("\nステータス {0}", tailFileResult.Status);
                                    }
                                    // segmentRecords is emptied so the next polyline starts
                                    // without records, and allRecords is cleared at the start of
                                    // the next write pass. The new pick decides whether the loop
                                    // runs again.
                                    segmentRecords.Clear();
                                    entityOptions = new PromptEntityOptions("\nポリラインを選択:");
                                    entityResult = editor.GetEntity(entityOptions);
                                }
                            }
                            // The footer is written once, after the last polyline, both when the
                            // loop ends normally and when it ends by break. Close is called before
                            // the using block disposes the writer.
                            writer.WriteLine("M02");
                            writer.WriteLine("%");
                            writer.Close();
                        }
                    }
                }
                // These closing messages appear after the trial check passes, whether the run
                // finished, was cancelled at Form6, or had a file prompt that was not OK. They do
                // not appear after the earlier returns.
                editor.WriteMessage("\n　");
                editor.WriteMessage("\n　");
                editor.WriteMessage("\nNC-WED1");
                editor.WriteMessage("\n終了します");
                return;
            }
            else
            {

                // When the current month is not one of the allowed pairs, only this message box is
                // shown and nothing is drawn or written.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
                return;
            }
        }
    }
}
