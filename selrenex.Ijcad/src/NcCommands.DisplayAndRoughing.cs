/*
 * Implements two editor commands for NC programs, both gated by a trial check that lets them run
 * only when the current year and month match one of two hard-coded pairs and otherwise shows a
 * message box. NC-CH reads an NC file line by line and keeps the last X, Y, Z, I, J, F and motion
 * code as modal state. It turns moves into lines and arcs in the current space, offset in X and Y
 * from a picked origin, and sums the path length for a closing length and time report. NC-ARA
 * takes a first depth, a final depth and a step from a dialog, then copies a companion .TXT file
 * with a new first line. It then writes the source program into the output file once per pass,
 * raising Z values below the pass depth to that depth, and closes with end codes. The two commands
 * share no state; each uses the document active when it starts and shows a progress dialog that it
 * closes at the end.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.Geometry;
using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.EditorInput;
using Itjp.Ijcad.Runtime;
using Application = Itjp.Ijcad.ApplicationServices.Application;

namespace selrenex
{
    public partial class NcCommands : Form1
    {
        //  弊社製品プロテクト対応
        //  体験版 ncdraw （旧nccdraw) ncara  2025/02/28迄


        // NC-CH
        //
        //  NC-CHはﾌﾟﾛｸﾞﾗﾑの名称です
        //
        //  絶対座標上のGコードのみ
        [CommandMethod("NC-CH")]
        public void DrawNcFile()
        {
            // 进度条窗体
            Form2 form2 = new Form2();

            // Entities are added to the current space of the database that belongs to the document
            // active when the command starts. Prompts and the echoed file lines go to that
            // document's editor.
            Document acDoc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDB = acDoc.Database;
            Editor acEd = acDoc.Editor;

            // iAppProcCounter holds the percentage of the file read so far and is what the
            // progress dialog receives; dbSum is the running count of characters read.
            int iAppProcCounter = 0;
            Double d = 0;
            Double dbSum = 0;


            int Kyousei;
            // kyousei_count counts the R-line and G01 moves handled since the last one actually
            // added to the drawing. Both branches share it, so one skip cycle runs across the two
            // kinds of move.
            int kyousei_count = 0;
            System.DateTime currentDateTime = System.DateTime.Now;
            int nen = currentDateTime.Year;
            int gatu = currentDateTime.Month;
            ///タダ飛ばしﾓｰﾄﾞ
            int skip_suu = 1;
            // Kyousei becomes 1 only when the current year and month equal one of the two pairs
            // tested next. Any other date sends control to the message box at the end, so nothing
            // is read or drawn.
            Kyousei = 0;
            //
            if (nen == 2025 && gatu == 2 && Kyousei == 0) { Kyousei = 1; }
            if (nen == 2025 && gatu == 1 && Kyousei == 0) { Kyousei = 1; }
            //
            if (Kyousei == 1)
            {
                acEd.WriteMessage("\nＮＣデータ表示プログラム");

                // If the file dialog is cancelled, control falls to the matching else, which
                // prints the prompt status and ends the command.
                PromptFileNameResult pr2 = acEd.GetFileNameForOpen("ファイルを選択");

                if (pr2.Status == PromptStatus.OK)
                {
                    acEd.WriteMessage("\n結果は {0} です", pr2.StringResult);
                    String file_path = pr2.StringResult;
                    FileInfo fileInfo = new FileInfo(file_path);
                    long size = fileInfo.Length;
                    // The four size tests below run in order and a later match overwrites an
                    // earlier one. skip_suu therefore ends as 1, 2, 5, 10 or 20 for sizes up to
                    // 25,000,000, over 25,000,000, over 50,000,000, over 75,000,000 and over
                    // 100,000,000 bytes; a 60,000,000-byte file gives 5.
                    acEd.WriteMessage("\nsizeは {0}b です", (size));

                    // ファイルが大きい時は表示を飛ばす
                    if (size > (50000000 / 2))
                    {
                        skip_suu = 2;
                    }
                    if (size > (50000000))
                    {
                        skip_suu = 5;
                    }
                    if (size > (50000000 / 2 * 3))
                    {
                        skip_suu = 10;
                    }
                    if (size > (50000000 * 2))
                    {
                        skip_suu = 20;
                    }

                    // The fast-display notice is printed here and again after drawing, and only
                    // when some moves will be left out of the drawing.
                    if (skip_suu > 1)
                    {
                        acEd.WriteMessage("\n表示省略ﾓｰﾄﾞで高速表示中");
                    }





                    // The picked point is where program zero lands in the drawing: every drawn X
                    // and Y is the file value plus this point's X and Y, while Z is used exactly
                    // as read from the file.
                    PromptPointOptions ptOpts = new PromptPointOptions("\n原点ポイント: ");

                    PromptPointResult ptRes = acEd.GetPoint(ptOpts);

                    if (ptRes.Status == PromptStatus.OK)
                    {
                        acEd.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                          (ptRes.Value.X), (ptRes.Value.Y), (ptRes.Value.Z));


                        // A result buffer is filled with the string "text", the picked point as a
                        // 2D point, the numbers 5 and 0, and the string "O". It is passed to
                        // acedCmd before any line of the file is read.
                        using (ResultBuffer rb = new ResultBuffer())
                        {
                            rb.Add(new TypedValue((int)LispDataType.Text, "text"));
                            rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ptRes.Value.X, ptRes.Value.Y)));
                            rb.Add(new TypedValue((int)LispDataType.Double, 5));
                            rb.Add(new TypedValue((int)LispDataType.Double, 0));
                            rb.Add(new TypedValue((int)LispDataType.Text, "O"));
                            int retVal = acedCmd(rb.ResbufObject);
                        }
                    }
                    else
                    {
                        // A cancelled or failed origin pick returns before the file is opened, so
                        // nothing is drawn.
                        acEd.WriteMessage("\nステータス {0}", ptRes.Status);
                        return;
                    }


                    using (StreamReader sr = new StreamReader(pr2.StringResult))
                    {
                        // X_Ato, Y_Ato and Z_Ato hold the last value read for each axis word. A
                        // line that lacks a word keeps the earlier value, so coordinates behave
                        // modally and start at 0.
                        double X_Ato = 0;
                        double Y_Ato = 0;
                        double Z_Ato = 0;
                        // Of these three, only X_Sakiguchi changes later: it is a flag that turns
                        // from 0 to 1 once the first position has been set.
                        double X_Sakiguchi = 0;
                        double Y_Sakiguchi = 0;
                        double Z_Sakiguchi = 0;
                        double X_Chuushin = 0;
                        double Y_Chuushin = 0;
                        // F keeps the last feed value read and is the divisor in the closing time
                        // estimate.
                        double F = 0;
                        // gg is the modal motion code that decides how a positioned line is drawn.
                        // It starts empty, so positioned lines read before any G00 to G03 or G40
                        // to G42 update X_Ato and the others but neither move pointNow nor draw
                        // anything.
                        string gg = "";

                        // pointNow is the current position in drawing coordinates, and every drawn
                        // segment starts from it. It begins at (0, 0, 0), but the first positioned
                        // line replaces it without drawing.
                        Point3d pointNow = new Point3d(X_Sakiguchi, Y_Sakiguchi, Z_Sakiguchi);
                        string tagLine = string.Empty;
                        int go = 0;
                        int sp_G = 0;
                        int sp_d = 0;
                        // sp_R marks a line whose coordinate words must not be parsed, which is
                        // any line containing R or S. The else at the end of the loop body resets
                        // it, so every line starts with it at 0.
                        int sp_R = 0;

                        // totalLength sums the straight distance of every computed line move and
                        // the computed length of every arc, whether or not the skip logic added
                        // the line to the drawing.
                        double totalLength = 0;




                        // All entities go into one transaction that is committed after the last
                        // line. An exception that escapes the loop leaves the transaction
                        // uncommitted, so the entities from this run are not kept.
                        using (Transaction tr = acCurDB.TransactionManager.StartTransaction())
                        {
                            // The progress dialog is shown modeless so that the loop keeps running
                            // while it is on screen.
                            Application.ShowModelessDialog(form2);
                            d = (size / 20 / 100);
                            iAppProcCounter = 0;
                            dbSum = 0;
                            // Each line is handled in this order: echo, progress, F word, G code,
                            // the Z move of an R line, the S check, and finally coordinate parsing
                            // and drawing unless sp_R was set.
                            while ((tagLine = sr.ReadLine()) != null)
                            {


                                // 解析
                                acEd.WriteMessage("\n");
                                acEd.WriteMessage(tagLine);

                                double strLength = tagLine.Length;
                                go = 0;
                                sp_G = 0;
                                sp_d = 0;
                                // dbSum counts characters, not bytes, and omits line breaks, so
                                // the percentage derived from it only approximates the share of
                                // the file read.
                                dbSum += strLength;





                                // 进度条显示
                                iAppProcCounter = (int)(dbSum / size * 100);
                                // Values of 100 or more are not sent to the dialog. For example,
                                // after 1,200 characters of a 4,000-byte file the percentage is
                                // 30.
                                if (iAppProcCounter < 100)
                                {
                                    form2.Progress = iAppProcCounter;
                                }

                                // F is read only from lines without an opening parenthesis, and
                                // everything after the first F is parsed as the number, so F must
                                // be the last word on the line. For "G01X1F300" the value is 300.
                                int i = tagLine.IndexOf("F") + 1;
                                if (i > 0)
                                {
                                    int i_kakko = tagLine.IndexOf("(") + 1;
                                    if (!(i_kakko > 0))
                                    {
                                        String s_F = tagLine.Substring((tagLine.IndexOf("F") + 1));
                                        F = Double.Parse(s_F);
                                    }
                                }




                                // The three characters starting at the first G are compared, so a
                                // code written as G1 reads as "G1X" and leaves gg unchanged. G40,
                                // G41 and G42 select G01, and any other G code, such as G90, also
                                // leaves gg unchanged. At least two characters must follow the G.
                                i = tagLine.IndexOf("G") + 1;
                                if (i > 0)
                                {
                                    sp_G = 3;
                                    string s_gg = tagLine.Substring(tagLine.IndexOf("G"), 3);
                                    if (s_gg == "G00") { gg = s_gg; }
                                    if (s_gg == "G01") { gg = s_gg; }
                                    if (s_gg == "G02") { gg = s_gg; }
                                    if (s_gg == "G03") { gg = s_gg; }
                                    if (s_gg == "G40") { gg = "G01"; }
                                    if (s_gg == "G41") { gg = "G01"; }
                                    if (s_gg == "G42") { gg = "G01"; }
                                }
                                i = tagLine.IndexOf("M") + 1;
                                if (i > 0)
                                {
                                    go = 3;
                                }

                                i = tagLine.IndexOf("D") + 1;
                                if (i > 0)
                                {
                                    sp_d = 3;
                                }

                                // A line containing R is treated as a pure Z move. gg is forced to
                                // G01, and a line is drawn from pointNow to the last X and Y at
                                // the new Z. sp_R then keeps the rest of the line from being
                                // parsed as coordinates.
                                i = tagLine.IndexOf("R") + 1;
                                if (i > 0)
                                {
                                    sp_R = 1;
                                    gg = "G01";
                                    int Z_bunsei_ichi = tagLine.IndexOf("Z") + 1;
                                    if (Z_bunsei_ichi > 0)
                                    {
                                        // Z must come before R on the line, because the value is
                                        // the text between them; "Z-5.0R2.0" gives Z_Ato = -5.0.
                                        string s_Z = tagLine.Substring((tagLine.IndexOf("Z") + 1), (tagLine.IndexOf("R") - tagLine.IndexOf("Z") - 1));
                                        Z_Ato = Double.Parse(s_Z);
                                    }

                                    // X_Ato and Y_Ato are not read from an R line, so any X or Y
                                    // words on it are ignored and only Z differs at the new point.
                                    Point3d ptFrom = pointNow;
                                    pointNow = new Point3d((X_Ato + ptRes.Value.X), (Y_Ato + ptRes.Value.Y), Z_Ato);
                                    Point3d ptTo = pointNow;
                                    Line acLine = new Line(ptTo, ptFrom);
                                    double dist = ptTo.DistanceTo(ptFrom);
                                    totalLength += dist;

                                    try
                                    {
                                        // With skip_suu 5, the counter reaches 5 on every fifth
                                        // counted move, and only that move is added to the
                                        // drawing. The other four still advance pointNow and
                                        // totalLength, and any exception from adding is swallowed
                                        // with pointNow already moved.
                                        kyousei_count++;

                                        if (skip_suu == kyousei_count)
                                        {
                                            kyousei_count = 0;

                                            BlockTableRecord btr_tagLine = (BlockTableRecord)tr.GetObject(acCurDB.CurrentSpaceId, OpenMode.ForWrite);
                                            btr_tagLine.AppendEntity(acLine);
                                            tr.AddNewlyCreatedDBObject(acLine, true);

                                            // Colour index 3 with a continuous linetype is used
                                            // for R moves, G01 lines and arcs, while G00 lines get
                                            // colour 1.
                                            acLine.UpgradeOpen();
                                            acLine.ColorIndex = 3;
                                            acLine.Linetype = "Continuous";
                                            acLine.DowngradeOpen();
                                        }
                                    }
                                    catch { }

                                }
                                i = tagLine.IndexOf("S") + 1;
                                if (i > 0)
                                {
                                    sp_R = 1;
                                }
                                if (sp_R == 0)
                                {

                                    // Each of i to i6 is the position of the first matching letter
                                    // plus one, so any value above 0 means the letter occurs. The
                                    // end of each word is found at the next expected letter, which
                                    // is why words must follow the order X, Y, Z, I, J.
                                    i = tagLine.IndexOf("X") + 1;
                                    int i1 = tagLine.IndexOf("Y") + 1;
                                    int i2 = tagLine.IndexOf("Z") + 1;
                                    int i3 = tagLine.IndexOf("I") + 1;
                                    int i4 = tagLine.IndexOf("J") + 1;
                                    int i5 = tagLine.IndexOf("D") + 1;
                                    int i6 = tagLine.IndexOf("H") + 1;
                                    if (i > 0 && i1 > 0)
                                    {
                                        // For "G01X10.5Y-3Z2", X is the text between X and Y,
                                        // "10.5", Y is "-3" and Z is "2". With neither Y nor Z
                                        // present, X runs to the end of the line.
                                        String X_String = tagLine.Substring((tagLine.IndexOf("X") + 1), (tagLine.IndexOf("Y") - tagLine.IndexOf("X") - 1));
                                        X_Ato = Double.Parse(X_String);


                                    }
                                    if (i > 0 && !(i1 > 0) && !(i2 > 0))
                                    {
                                        String X_String = tagLine.Substring((tagLine.IndexOf("X") + 1));
                                        X_Ato = Double.Parse(X_String);
                                    }
                                    // When Y is absent but Z follows X, X is read up to the
                                    // Z instead of to the end of the line.
                                    if (i > 0 && !(i1 > 0) && i2 > 0)
                                    {
                                        String X_String = tagLine.Substring((tagLine.IndexOf("X") + 1), (tagLine.IndexOf("Z") - tagLine.IndexOf("X") - 1));
                                        X_Ato = Double.Parse(X_String);
                                    }

                                    if (i1 > 0 && i2 > 0 && !(i5 > 0))
                                    {
                                        String Y_String = tagLine.Substring((tagLine.IndexOf("Y") + 1), (tagLine.IndexOf("Z") - tagLine.IndexOf("Y") - 1));
                                        Y_Ato = Double.Parse(Y_String);
                                    }
                                    if (i1 > 0 && !(i2 > 0) && i3 > 0 && !(i5 > 0))
                                    {
                                        String Y_String = tagLine.Substring((tagLine.IndexOf("Y") + 1), (tagLine.IndexOf("I") - tagLine.IndexOf("Y") - 1));
                                        Y_Ato = Double.Parse(Y_String);
                                    }
                                    if (i1 > 0 && !(i2 > 0) && !(i3 > 0) && !(i5 > 0))
                                    {
                                        String Y_String = tagLine.Substring((tagLine.IndexOf("Y") + 1));
                                        Y_Ato = Double.Parse(Y_String);
                                    }
                                    if (i1 > 0 && !(i2 > 0) && !(i3 > 0) && i5 > 0)
                                    {
                                        String Y_String = tagLine.Substring((tagLine.IndexOf("Y") + 1), (tagLine.IndexOf("D") - tagLine.IndexOf("Y") - 1));
                                        Y_Ato = Double.Parse(Y_String);
                                    }

                                    if (i2 > 0 && !(i3 > 0) && !(i6 > 0))
                                    {
                                        String Z_String = tagLine.Substring((tagLine.IndexOf("Z") + 1));
                                        Z_Ato = Double.Parse(Z_String);
                                    }
                                    if (i2 > 0 && i6 > 0)
                                    {
                                        String Z_String = tagLine.Substring((tagLine.IndexOf("Z") + 1), (tagLine.IndexOf("H") - tagLine.IndexOf("Z") - 1));
                                        Z_Ato = Double.Parse(Z_String);
                                    }
                                    if (i3 > 0)
                                    {
                                        String I_String = tagLine.Substring((tagLine.IndexOf("I") + 1), ((i4 > 0 ? tagLine.IndexOf("J") : tagLine.Length) - tagLine.IndexOf("I") - 1));
                                        X_Chuushin = Double.Parse(I_String);
                                        I_String = (i4 > 0) ? tagLine.Substring((tagLine.IndexOf("J") + 1)) : "0";
                                        Y_Chuushin = Double.Parse(I_String);
                                    }


                                    if (X_Sakiguchi == 0)
                                    {
                                        if (!(i1 <= 0 && i2 <= 0 && i <= 0) || i3 > 0)
                                        {
                                            pointNow = new Point3d((X_Ato + ptRes.Value.X), (Y_Ato + ptRes.Value.Y), Z_Ato);
                                            X_Sakiguchi = 1;   // なにか値が入ればOK
                                        }
                                    }
                                    else
                                    {
                                        // Later positioned lines are drawn according to gg. With
                                        // gg empty or any other value, X_Ato and the others change
                                        // but pointNow stays, so the next drawn move starts from
                                        // the last point reached.
                                        if (!(i1 <= 0 && i2 <= 0 && i <= 0) || i3 > 0)
                                        {
                                            // タテ送り
                                            if (gg == "G00")
                                            {
                                                // G00 lines bypass the skip counter, so each one is
                                                // added in colour 1 and its length counted.
                                                Point3d ptFrom = pointNow;
                                                pointNow = new Point3d((X_Ato + ptRes.Value.X), (Y_Ato + ptRes.Value.Y), Z_Ato);
                                                Point3d ptTo = pointNow;
                                                Line acLine = new Line(ptTo, ptFrom);
                                                double dist = ptTo.DistanceTo(ptFrom);
                                                totalLength += dist;

                                                try
                                                {
                                                    BlockTableRecord btr_tagLine = (BlockTableRecord)tr.GetObject(acCurDB.CurrentSpaceId, OpenMode.ForWrite);
                                                    btr_tagLine.AppendEntity(acLine);
                                                    tr.AddNewlyCreatedDBObject(acLine, true);

                                                    acLine.UpgradeOpen();
                                                    acLine.ColorIndex = 1;
                                                    acLine.DowngradeOpen();
                                                }
                                                catch { }
                                            }
                                            // G01 lines go through kyousei_count exactly as R
                                            // lines do: pointNow and totalLength advance even when
                                            // the line is not added.
                                            if (gg == "G01")
                                            {
                                                // 切削送り
                                                Point3d ptFrom = pointNow;
                                                pointNow = new Point3d((X_Ato + ptRes.Value.X), (Y_Ato + ptRes.Value.Y), Z_Ato);
                                                Point3d ptTo = pointNow;
                                                Line acLine = new Line(ptTo, ptFrom);
                                                double dist = ptTo.DistanceTo(ptFrom);
                                                totalLength += dist;




                                                try
                                                {
                                                    kyousei_count++;

                                                    if (skip_suu == kyousei_count)
                                                    {
                                                        kyousei_count = 0;
                                                        BlockTableRecord btr_tagLine = (BlockTableRecord)tr.GetObject(acCurDB.CurrentSpaceId, OpenMode.ForWrite);
                                                        btr_tagLine.AppendEntity(acLine);
                                                        tr.AddNewlyCreatedDBObject(acLine, true);

                                                        acLine.UpgradeOpen();
                                                        acLine.ColorIndex = 3;
                                                        acLine.Linetype = "Continuous";
                                                        acLine.DowngradeOpen();
                                                    }
                                                }
                                                catch { }
                                            }


                                            if (gg == "G02")
                                            {
                                                // 時計回り
                                                Point3d ptFrom = pointNow;
                                                pointNow = new Point3d((X_Ato + ptRes.Value.X), (Y_Ato + ptRes.Value.Y), Z_Ato);
                                                Point3d ptTo = pointNow;
                                                Point3d ptCenter = new Point3d((ptFrom.X + X_Chuushin), (ptFrom.Y + Y_Chuushin), Z_Ato);
                                                double dRadius = ptFrom.DistanceTo(ptCenter);

                                                // v1 runs from the centre to the point that
                                                // Polar2Points returns for the arguments 0 and 10.
                                                // Both angles below are measured from it.
                                                Point2d ptOnXAxis = Polar2Points(new Point2d(ptCenter.X, ptCenter.Y), 0, 10);

                                                Vector2d v1 = new Point2d(ptCenter.X, ptCenter.Y).GetVectorTo(ptOnXAxis);
                                                Vector2d v2 = new Point2d(ptCenter.X, ptCenter.Y).GetVectorTo(
                                                    new Point2d(ptFrom.X, ptFrom.Y));
                                                Vector2d v3 = new Point2d(ptCenter.X, ptCenter.Y).GetVectorTo(
                                                    new Point2d(ptTo.X, ptTo.Y));

                                                // angleStart is the angle from v1 to the start point
                                                // and angleEnd is the angle from v1 to the end
                                                // point, each as GetAngleTo returns it.
                                                var angleStart = v1.GetAngleTo(v2);
                                                var angleEnd = v1.GetAngleTo(v3);

                                                double a = ptFrom.Y - ptCenter.Y;
                                                double b = ptTo.Y - ptCenter.Y;

                                                // For a point at or below the centre's Y, the angle
                                                // is replaced by 6.28318 minus it, which puts such
                                                // points past half a turn; an angle of 1.5708 for a
                                                // point under the centre becomes 4.71238.
                                                if (a <= 0) { angleStart = 6.28318 - angleStart; }
                                                if (b <= 0) { angleEnd = 6.28318 - angleEnd; }

                                                if (i <= 0 && i1 <= 0 && i2 <= 0 && i3 > 0)
                                                {
                                                    angleEnd = 0;
                                                    angleStart = 6.28318;
                                                }

                                                // Arc runs counterclockwise from its first angle to
                                                // its second, so passing angleEnd first makes it
                                                // cover the clockwise path from ptFrom to ptTo.
                                                Arc acArc = new Arc(ptCenter, dRadius, angleEnd, angleStart);


                                                // 適当に6.28318を円周とした計算
                                                double arcLength = (6.28318 * dRadius) / 6.28318 * (angleStart - angleEnd);
                                                // The length is the radius times (angleStart minus
                                                // angleEnd), plus one circumference when that is
                                                // negative. For example, radius 5, angleStart 0.5
                                                // and angleEnd 6.0 give 5 × −5.5 = −27.5, and −27.5
                                                // + 31.4159 = 3.9159.
                                                if (arcLength < 0) { arcLength += 6.28318 * dRadius; }

                                                totalLength += arcLength;

                                                try
                                                {
                                                    BlockTableRecord btr_tagLine = (BlockTableRecord)tr.GetObject(acCurDB.CurrentSpaceId, OpenMode.ForWrite);
                                                    btr_tagLine.AppendEntity(acArc);
                                                    tr.AddNewlyCreatedDBObject(acArc, true);

                                                    acArc.UpgradeOpen();
                                                    acArc.ColorIndex = 3;
                                                    acArc.Linetype = "Continuous";
                                                    acArc.DowngradeOpen();
                                                }
                                                catch { }
                                            }

                                            // G03 mirrors G02 with the angle roles swapped: the
                                            // arc goes from angleStart to angleEnd, and the length
                                            // uses angleEnd minus angleStart.
                                            if (gg == "G03")
                                            {
                                                // 反時計回り

                                                Point3d ptFrom = pointNow;
                                                pointNow = new Point3d((X_Ato + ptRes.Value.X), (Y_Ato + ptRes.Value.Y), Z_Ato);
                                                Point3d ptTo = pointNow;

                                                Point3d ptCenter = new Point3d((ptFrom.X + X_Chuushin), (ptFrom.Y + Y_Chuushin), Z_Ato);
                                                double dRadius = ptFrom.DistanceTo(ptCenter);

                                                Point2d ptOnXAxis = Polar2Points(new Point2d(ptCenter.X, ptCenter.Y), 0, 10);

                                                Vector2d v1 = new Point2d(ptCenter.X, ptCenter.Y).GetVectorTo(ptOnXAxis);
                                                Vector2d v2 = new Point2d(ptCenter.X, ptCenter.Y).GetVectorTo(
                                                    new Point2d(ptFrom.X, ptFrom.Y));
                                                Vector2d v3 = new Point2d(ptCenter.X, ptCenter.Y).GetVectorTo(
                                                    new Point2d(ptTo.X, ptTo.Y));

                                                var angleStart = v1.GetAngleTo(v2);
                                                var angleEnd = v1.GetAngleTo(v3);

                                                double a = ptFrom.Y - ptCenter.Y;
                                                double b = ptTo.Y - ptCenter.Y;

                                                if (a <= 0) { angleStart = 6.28318 - angleStart; }
                                                if (b <= 0) { angleEnd = 6.28318 - angleEnd; }

                                                if (i <= 0 && i1 <= 0 && i2 <= 0 && i3 > 0)
                                                {
                                                    // For a full circle the angles are assigned in the
                                                    // opposite order to G02, starting at 0 and ending at
                                                    // 6.28318.
                                                    angleStart = 0;
                                                    angleEnd = 6.28318;
                                                }

                                                Arc acArc = new Arc(ptCenter, dRadius, angleStart, angleEnd);


                                                // 適当に6.28318を円周とした計算
                                                double arcLength = (6.28318 * dRadius) / 6.28318 * (angleEnd - angleStart);
                                                // Example: radius 2, angleStart 5.0 and angleEnd 1.0
                                                // give 2 × −4 = −8, and −8 + 12.56636 = 4.56636.
                                                if (arcLength < 0) { arcLength += 6.28318 * dRadius; }

                                                totalLength += arcLength;

                                                try
                                                {
                                                    BlockTableRecord btr_tagLine = (BlockTableRecord)tr.GetObject(acCurDB.CurrentSpaceId, OpenMode.ForWrite);
                                                    btr_tagLine.AppendEntity(acArc);
                                                    tr.AddNewlyCreatedDBObject(acArc, true);

                                                    acArc.UpgradeOpen();
                                                    acArc.ColorIndex = 3;
                                                    acArc.Linetype = "Continuous";
                                                    acArc.DowngradeOpen();
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Lines that skipped parsing reset sp_R here, so the next line
                                    // starts with it at 0.
                                    sp_R = 0;
                                }
                            }
                            // Commit keeps every added entity. The reader and the progress dialog
                            // are closed before the totals are printed.
                            tr.Commit();
                            sr.Close();
                            form2.Close();
                            ///タダ飛ばしﾓｰﾄﾞ
                            if (skip_suu > 1)
                            {
                                acEd.WriteMessage("\n表示省略ﾓｰﾄﾞで高速表示中");
                            }
                            // The length is printed with the custom format ####.#, so 1234.56
                            // shows as 1234.6.
                            acEd.WriteMessage("\n加工距離は {0:####.#}mm です", totalLength);
                            // The time figure is totalLength divided by the last F read, then
                            // divided by 60 and multiplied by 2. For example, 12000 at F 1000
                            // gives 0.4, which the ###.## format prints as .4.
                            acEd.WriteMessage("\n加工時間は {0:###.##}H です", (totalLength / F / 60 * 2));
                        }
                    }
                }
                else
                {
                    acEd.WriteMessage("\nステータス {0}", pr2.Status);
                }
            }
            else
            {
                // When the trial check fails, this message box is all that appears and no file is
                // read.
                MessageBox.Show(
            "体験期限が過ぎました",       // メッセージ
            "体験版");  // タイトル
            }
        }

        // NC-ARA

        [CommandMethod("NC-ARA")]
        public void ConvertRoughingNcData()
        {
            // 进度条窗体
            Form2 form2 = new Form2();
            // form3 supplies the three numbers parsed below, form6 asks whether an existing output
            // file may be overwritten, and form2 shows progress during the passes.
            Form3 form3 = new Form3();
            Form6 form6 = new Form6();

            Document acDoc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDB = acDoc.Database;
            Editor acEd = acDoc.Editor;

            // 現在時刻
            //
            System.DateTime currentDateTime = System.DateTime.Now;


            int nen = currentDateTime.Year;
            int gatu = currentDateTime.Month;

            // kaisu is a step count used only to size the progress increments; kaisuu_done is the
            // percentage sent to form2.
            int kaisu;
            int kaisuu_done = 0;
            int kyousei_count = 0;

            int Kyousei;

            // moushikomi_no lets the clamp to the final depth happen once. After it becomes 1, a
            // pass depth below cut5 ends the loop.
            int moushikomi_no = 0;
            Kyousei = 0;
            //
            if (nen == 2025 && gatu == 2 && Kyousei == 0) { Kyousei = 1; }
            if (nen == 2025 && gatu == 1 && Kyousei == 0) { Kyousei = 1; }
            //
            if (Kyousei == 1)
            {
                acEd.WriteMessage("\n荒加工ＮＣデータ変換プログラム");

                // If form3 is not closed with OK, nothing is converted and only the closing
                // messages at the end are printed.
                if (Application.ShowModalDialog(form3) == DialogResult.OK)
                {
                    // cut4 is the depth of the first copy and first pass, cut5 is the depth where
                    // passes stop, and cut6 is the step. If cut4 is below cut5, the loop writes no
                    // pass and the output holds only the first copy and the end codes.
                    Double cut4 = Double.Parse(form3.testData1);
                    Double cut5 = Double.Parse(form3.testData2);
                    // Multiplying by −1 and then flipping a negative result makes cut6 the
                    // absolute value of the entry, so both 2 and −2 give 2.
                    Double cut6 = Double.Parse(form3.testData3) * -1;
                    if (cut6 < 0)
                    {
                        cut6 *= -1;
                    }
                    // A step of 0 would leave passDepth unchanged and the loop without an end, so
                    // the command stops here.
                    if (cut6 <= 0) { acEd.WriteMessage("\n加工ｽﾃｯﾌﾟに0は使えません、中断します"); return; }

                    PromptFileNameResult pr2 = acEd.GetFileNameForOpen("元ファイルを選択");

                    if (pr2.Status == PromptStatus.OK)
                    {
                        acEd.WriteMessage("\nステータス {0}", pr2.Status);

                        // 新规保存


                        PromptFileNameResult prSaveResult = acEd.GetFileNameForOpen("変換ファイルを");
                        // The output file is chosen with the same open-file prompt. If it already
                        // exists, form6 receives its path, and Cancel ends the command before
                        // anything is written.
                        acEd.WriteMessage("\nﾌｧｲﾙ名： {0}", prSaveResult.StringResult);

                        form6.testData111 = prSaveResult.StringResult;
                        if (File.Exists(prSaveResult.StringResult))
                        {
                            if (Application.ShowModalDialog(form6) == DialogResult.Cancel)
                            {
                                acEd.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                                return;
                            }
                        }


                        // A cancelled output prompt leads to the else below, which prints its
                        // status and returns.
                        if (prSaveResult.Status == PromptStatus.OK)
                        {
                            // ファイル名に記載

                            double passDepth = 0;
                            double deepestZ = 0;
                            // Before conversion, the source's companion file (the source path plus
                            // .TXT) is copied to the output path plus .TXT, with its first line
                            // replaced by a line naming the output file.
                            using (System.IO.StreamWriter sw1 = new System.IO.StreamWriter(prSaveResult.StringResult + ".TXT"))
                            {
                                kyousei_count = 0;
                                using (System.IO.StreamReader sr1 = new System.IO.StreamReader(pr2.StringResult + ".TXT"))
                                {
                                    double k2 = 0;
                                    string TagLine2;
                                    while ((TagLine2 = sr1.ReadLine()) != null)
                                    {
                                        kyousei_count++;
                                        Console.WriteLine(TagLine2);

                                        // ファイルの先頭行にファイル名を入れる

                                        if (kyousei_count == 1)
                                        {
                                            sw1.WriteLine("NCﾃﾞｰﾀ名=" + prSaveResult.StringResult);
                                        }
                                        if (kyousei_count > 1)
                                        {
                                            sw1.WriteLine(TagLine2);
                                        }
                                        //
                                    }
                                    sr1.Close();
                                }
                                sw1.Close();
                            }
                            Application.ShowModelessDialog(form2);
                            // Example: cut4 0, cut5 −10 and cut6 2 give kaisu 5 and a progress
                            // step of 20. A range smaller than one step still gives a kaisu of 1.
                            kaisu = (int)((cut4 - cut5) / cut6);
                            if (kaisu < 1)
                            {
                                kaisu = 1;
                            }

                            // kaisuu_done starts at one step and grows by two steps per pass; only
                            // values under 100 reach form2.
                            kaisuu_done = (100 / kaisu);
                            acEd.WriteMessage("\nステータス {0}", prSaveResult.Status);
                            // The first copy creates or overwrites the output file, and every
                            // later write opens it in append mode.
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(prSaveResult.StringResult))
                            {
                                sw.WriteLine("%");
                                using (System.IO.StreamReader sr = new System.IO.StreamReader(pr2.StringResult))
                                {



                                    // 取敢えずの最深部分を追跡する変数
                                    double newZ = 0;
                                    // The first copy keeps every Z at or below cut4 raised to
                                    // cut4, and deepestZ records the deepest Z seen. The Z value is
                                    // read from after "Z" to the end of the line, so Z must be the
                                    // last word.
                                    deepestZ = cut4;
                                    string TagLine;
                                    ///Z値を検索して深さを変える
                                    while ((TagLine = sr.ReadLine()) != null)
                                    {
                                        Console.WriteLine(TagLine);

                                        int Z_bunsei_ichi = TagLine.IndexOf("Z") + 1;

                                        // 分割位置>０

                                        if (Z_bunsei_ichi > 0)
                                        {
                                            // The line is split at its first Z: the text before it
                                            // is kept as written, and the Z value is rewritten
                                            // with three decimals. With cut4 0, "G01X5Y5Z-3.2"
                                            // becomes "G01X5Y5Z0.000" and "G00Z10" becomes
                                            // "G00Z10.000".
                                            string Z_zen = TagLine.Substring(0, TagLine.IndexOf("Z"));
                                            string zText = TagLine.Substring((TagLine.IndexOf("Z") + 1));

                                            if (Double.Parse(zText) < (cut4))
                                            {
                                                newZ = cut4;
                                                if (Double.Parse(zText) < (deepestZ))
                                                {
                                                    deepestZ = Double.Parse(zText);
                                                }
                                            }
                                            else
                                            {
                                                newZ = Double.Parse(zText);
                                            }

                                            string t_keisan = newZ.ToString("0.000");
                                            string Z_kaitou = Z_zen + "Z" + t_keisan;

                                            sw.WriteLine(Z_kaitou);
                                        }
                                        else
                                        {
                                            // Lines without Z pass through, except the exact end
                                            // codes M05, M09, M30 and %, which the trailer writes
                                            // once after all passes.
                                            if (TagLine == "M05" || TagLine == "M09" || TagLine == "%" || TagLine == "M30")
                                            {
                                            }
                                            else
                                            {
                                                sw.WriteLine(TagLine);
                                            }
                                        }
                                    }
                                    sr.Close();
                                }
                                sw.Close();
                            }




                            // 最後のデータを検査強化
                            if (deepestZ < cut5)
                            {
                                deepestZ = cut5;
                            }
                            else
                            {
                                deepestZ = deepestZ - cut6;
                            }
                            //
                            passDepth = cut4;


                            // Passes start again at cut4 and go down by cut6 while passDepth is
                            // not below cut5 by more than 0.001, which absorbs rounding from
                            // repeated subtraction. With cut4 0, cut5 −5 and cut6 2 the passes are
                            // 0, −2, −4 and −5; with cut5 −4 they are 0, −2 and −4.
                            while (passDepth >= (cut5 - 0.001))
                            {
                                //
                                kaisuu_done += (100 / kaisu);
                                if (kaisuu_done < 100)
                                {
                                    form2.Progress = kaisuu_done;
                                }
                                // Each pass reopens the output in append mode and reads the source
                                // again from its start.
                                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(prSaveResult.StringResult, true))
                                {
                                    using (System.IO.StreamReader sr = new System.IO.StreamReader(pr2.StringResult))
                                    {
                                        double newZ = 0;
                                        string TagLine;
                                        while ((TagLine = sr.ReadLine()) != null)
                                        {
                                            Console.WriteLine(TagLine);

                                            int Z_bunsei_ichi = TagLine.IndexOf("Z") + 1;

                                            // 分割位置>０

                                            if (Z_bunsei_ichi > 0)
                                            {
                                                string Z_zen = TagLine.Substring(0, TagLine.IndexOf("Z"));
                                                string zText = TagLine.Substring((TagLine.IndexOf("Z") + 1));

                                                // Z values below passDepth are raised to it, so each
                                                // pass goes no deeper than its depth, while higher Z
                                                // values stay as written.
                                                if (Double.Parse(zText) < (passDepth))
                                                {
                                                    newZ = passDepth;
                                                }
                                                else
                                                {
                                                    newZ = Double.Parse(zText);
                                                }

                                                string t_keisan = newZ.ToString("0.000");
                                                string Z_kaitou = Z_zen + "Z" + t_keisan;

                                                // A line starting with G92 that carries a Z is left
                                                // out of the repeated passes; the first copy keeps
                                                // it.
                                                if (TagLine.StartsWith("G92"))
                                                {
                                                }
                                                else
                                                {
                                                    sw.WriteLine(Z_kaitou);
                                                }
                                            }
                                            else
                                            {
                                                // Lines starting with M, %, F or S, lines that are
                                                // exactly G90 and empty lines appear only in the
                                                // first copy.
                                                if (TagLine.Length > 0 && TagLine.Substring(0, 1) != "M")
                                                {
                                                    if (TagLine.Substring(0, 1) != "%")
                                                    {
                                                        if (TagLine != "G90")
                                                        {
                                                            if (TagLine.Substring(0, 1) != "F")
                                                            {
                                                                if (TagLine.Substring(0, 1) != "S")
                                                                {
                                                                    sw.WriteLine(TagLine);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        sr.Close();
                                    }
                                    sw.Close();
                                }

                                kaisuu_done += (100 / kaisu);
                                if (kaisuu_done < 100)
                                {
                                    form2.Progress = kaisuu_done;
                                }

                                // After the step, a depth that has overshot cut5 from a pass above
                                // it is clamped to cut5, but only once. Any later overshoot ends
                                // the loop.
                                passDepth = passDepth - cut6;

                                if (passDepth < cut5)
                                {
                                    if (passDepth + cut6 > cut5)
                                    {
                                        if (moushikomi_no == 0)
                                        {
                                            passDepth = cut5;
                                            moushikomi_no = 1;
                                        }
                                    }
                                }
                            }



                            // The trailer is appended once after all passes, and form2 is then
                            // closed.
                            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(prSaveResult.StringResult, true))
                            {
                                // 終了
                                sw.WriteLine("M05");

                                // 切削油OFF
                                sw.WriteLine("M09");
                                // main プログラム終了
                                sw.WriteLine("M30");
                                sw.WriteLine("%");

                                sw.Close();

                                form2.Close();
                            }
                        }
                        else
                        {
                            acEd.WriteMessage("\nステータス {0}", prSaveResult.Status);
                            return;
                        }
                    }
                    else
                    {
                        acEd.WriteMessage("\nステータス {0}", pr2.Status);
                        return;
                    }
                }
                // These closing messages are printed after a finished conversion and also when
                // form3 was not confirmed; the other failure paths return before reaching them.
                acEd.WriteMessage("\n　");
                acEd.WriteMessage("\n　");
                acEd.WriteMessage("\nNC-ARA");
                acEd.WriteMessage("\n終了します");
            }
            else
            {
                // When the trial check fails, this message box is all that appears and no file is
                // read or written.
                MessageBox.Show(
            "体験期限が過ぎました",       // メッセージ
            "体験版");  // タイトル
            }
        }
    }
}
