/*
 * Two editor commands work on CNC programs stored as plain text. NC-CH reads a program line by
 * line and keeps the modal G mode, axis values and arc offsets in local variables. It adds each
 * move as a Line or Arc entity to the current space inside one transaction, offset by a picked
 * point, and sums the path length for a final distance and time report. NC-ARA copies a companion
 * .TXT file under a new header line, then writes a roughing program: one pass with every Z raised
 * to a top depth, then the whole source repeated once per depth step with Z clamped to that step,
 * then closing M codes. Both commands run their body only when the current year and month pass a
 * fixed check, and both drive a Form2 progress window through its Progress property.
 */
using System;
using System.Windows.Forms;
using System.IO;

using GrxCAD.Runtime;
using GrxCAD.EditorInput;
using GrxCAD.DatabaseServices;
using GrxCAD.Geometry;

// include マネージクラスライブラリ
using GrxCAD.ApplicationServices;

namespace selrenex


{
    public partial class CuttingPathPlugin : Form1
    {
        /// <summary>
        /// Entry point of the NC-CH command. The prompts run in a fixed order: file, then origin
        /// point, then the read loop. Cancelling either prompt prints the status and returns before
        /// any entity is created.
        /// </summary>
        [CommandMethod("NC-CH")]

        public void DrawNcFile()

        {

            // Modeless progress window. It is shown just before the read loop and closed after the
            // commit.
            Form2 progressForm = new Form2();

            Document doc = GrxCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            Database acDocDb = doc.Database;

            // ドキュメントのエディタを取得します。
            Editor docEd = doc.Editor;

            // EndSize is the percentage of the file read so far, and ReadSize is the running count
            // of characters read. Both are reset again right before the loop.
            int EndSize = 0;
            double ReadSize = 0;

            DateTime dt1 = DateTime.Now;

            int SYear = dt1.Year;
            int SMonth = dt1.Month;

            // GCount counts the linear segments since the last one that was drawn. It is compared
            // with Mabiki to thin out the display.
            int GCount = 0;
            // Mabiki is the thinning step. A value of 1 draws every linear segment, and larger
            // values draw only every Mabiki-th one; it is raised below according to the file size.
            int Mabiki = 1;
            // Anken gates the whole command: 1 runs the body, and 0 leads to the message box in
            // the final else.
            int Anken = 0;


            // Only two fixed year and month pairs set the flag, so any other current date leaves
            // it at 0.
            if (SYear == 2025 && SMonth == 1)
            {
                Anken = 1;
            }
            if (SYear == 2025 && SMonth == 2)
            {
                Anken = 1;
            }

            if (Anken == 1)
            {
                docEd.WriteMessage("\nＮＣデータ表示プログラム");

                // 開くファイルを選択
                PromptFileNameResult TestFile6 = docEd.GetFileNameForOpen("ファイルを選択");

                // Any status other than OK, such as a cancelled dialog, goes to the else branch,
                // which prints the status and returns.
                if (TestFile6.Status == PromptStatus.OK)
                {
                    docEd.WriteMessage("\n結果は {0} です", TestFile6.StringResult);

                    // これでファイルサイズが返ってくる

                    FileInfo fi2 = new FileInfo(TestFile6.StringResult);

                    // The length is in bytes. It picks the thinning step and is also the divisor
                    // for the progress percentage.
                    long fileSize2 = fi2.Length;

                    docEd.WriteMessage("\nsizeは {0}b です", fileSize2);

                    // The checks run from the smallest threshold to the largest, so the last one
                    // that matches wins. For a 60,000,000-byte file the first two match and Mabiki
                    // ends at 5; at 25,000,000 bytes or fewer it stays 1.
                    if (fileSize2 > 25000000)
                    {
                        Mabiki = 2;
                    }

                    if (fileSize2 > 50000000)
                    {
                        Mabiki = 5;
                    }
                    if (fileSize2 > 75000000)
                    {
                        Mabiki = 10;
                    }
                    if (fileSize2 > 100000000)
                    {
                        Mabiki = 20;
                    }

                    // The same notice is printed again after the loop, so the user sees it both
                    // before and after the drawing.
                    if (Mabiki > 1)
                    {
                        docEd.WriteMessage("\n表示省略ﾓｰﾄﾞで高速表示中");
                    }


                    // 表示原点を指定
                    PromptPointOptions originOptions = new PromptPointOptions("\n原点ポイント: ");
                    // Every X and Y read from the program is later added to this point's X and Y,
                    // which makes it the program zero in drawing coordinates. Its Z is not added
                    // to Z values.
                    PromptPointResult originResult = docEd.GetPoint(originOptions);

                    // The marker is placed only after a successful pick. Any other status prints
                    // the status and returns before the NC file is opened.
                    if (originResult.Status == PromptStatus.OK)

                    {
                        //x,y座標表示

                        docEd.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                            originResult.Value.X, originResult.Value.Y, originResult.Value.Z);

                        // 表示原点にｏマークをつける
                        using (var rb = new ResultBuffer())
                        {
                            // The buffer holds a command name, the picked point, two reals and
                            // the string "O". Together these put an "O" marker at the drawing
                            // origin before the path is drawn.
                            rb.Add(new TypedValue((int)LispDataType.Text, "text"));

                            // Only the X and Y of the picked point go into the buffer.
                            rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(originResult.Value.X, originResult.Value.Y)));
                            rb.Add(new TypedValue((int)LispDataType.Double, 5));
                            rb.Add(new TypedValue((int)LispDataType.Double, 0));

                            rb.Add(new TypedValue((int)LispDataType.Text, "O"));

                            acedCmd(rb.ResbufObject);


                        }
                    }
                    else
                    {
                        docEd.WriteMessage("\nステータス {0}", originResult.Status);
                        return;

                    }

                    // 開くファイルを読み込んでいく
                    using (StreamReader sr = new StreamReader(TestFile6.StringResult))
                    {
                        // These hold modal parser state. X1, Y1 and Z1 keep the last value of each
                        // axis word, so a line that omits an axis moves only along the others. F1
                        // sums the path length and F2 holds the last feed word read.
                        double X1 = 0;
                        double Y1 = 0;
                        double Z1 = 0;
                        // R1 is a start flag that stays 0 until the first line with coordinates.
                        // That line only sets the start point and draws nothing.
                        double R1 = 0;
                        double F1 = 0;
                        double R2;
                        double F2 = 0;
                        double I1 = 0;
                        double J1 = 0;
                        double D0;
                        double D1;



                        string line;
                        // GmFlag holds the modal motion mode. It stays empty until a G00 to G03
                        // word, a G40 to G42 word or an R line sets it, and while it is empty no
                        // coordinate move is drawn.
                        string GmFlag = "";
                        // apt2 is the current tool point in drawing coordinates and apt1 is the
                        // point before it; each move shifts apt2 into apt1 before computing the
                        // new apt2. apt3 is used as an arc centre.
                        Point3d apt2 = new Point3d(X1, Y1, Z1);
                        Point3d apt1;
                        Point3d apt3;
                        Point2d ptOnXAxis;
                        // Fadv is set to 1 by an R or S word on the current line. It makes the
                        // coordinate block skip that line and is cleared in the matching else
                        // branch, so it affects one line only.
                        int Fadv = 0;


                        // One transaction holds every entity the loop adds. Commit is reached only
                        // after the whole file has been read, and the finally block disposes the
                        // transaction on every path.
                        Transaction trans = acDocDb.TransactionManager.StartTransaction();
                        try
                        {

                            // The window is modeless, so the loop keeps running while it is open.
                            GrxCAD.ApplicationServices.Application.ShowModelessDialog(progressForm); 

                            EndSize = 0;
                            ReadSize = 0;

                            // 一行ずつ読み込んでいく

                            while ((line = sr.ReadLine()) != null)

                            {

                                docEd.WriteMessage("\n");

                                docEd.WriteMessage(line);



                                // ReadSize adds the line's character count, which leaves out line
                                // breaks and differs from the byte count for multi-byte text, so
                                // the percentage trails the true position. For example, 450
                                // characters read from a 1,000-byte file gives an EndSize of 45.
                                D0 = line.Length;
                                ReadSize = ReadSize + D0;
                                // プログレスバーの計算
                                EndSize = (int)((ReadSize / fileSize2) * 100);

                                // Values of 100 or more are never sent to the progress window, so
                                // the bar stops at 99 at most.
                                if (EndSize < 100)
                                {
                                    progressForm.Progress = EndSize;
                                }


                                // F速度の読み込み
                                int Rd = line.IndexOf("F") + 1;
                                // A feed word is read only on lines without a parenthesis.
                                // Everything after the F up to the end of the line is parsed, so F
                                // must be the last word; a line F300 sets F2 to 300.
                                if (Rd > 0)
                                {
                                    if (line.IndexOf("(") + 1 <= 0)
                                    {
                                        F2 = Double.Parse(line.Substring(line.IndexOf("F") + 1));
                                    }
                                }


                                // Gコードの読み込み
                                Rd = line.IndexOf("G") + 1;

                                // Only the first G on the line is examined, and the three
                                // characters starting there form the code, so codes must be
                                // written with three characters such as G01. Codes other than
                                // those listed leave GmFlag unchanged.
                                if (Rd > 0)
                                {
                                    string A1 = line.Substring(line.IndexOf("G"), 3);

                                    if (A1 == "G00") { GmFlag = A1; }
                                    if (A1 == "G01") { GmFlag = A1; }
                                    if (A1 == "G02") { GmFlag = A1; }
                                    if (A1 == "G03") { GmFlag = A1; }

                                    // G40, G41 and G42 switch the mode to linear, so the
                                    // coordinates on a compensation line are drawn as a straight
                                    // move.
                                    if (A1 == "G40") { GmFlag = "G01"; }
                                    if (A1 == "G41") { GmFlag = "G01"; }
                                    if (A1 == "G42") { GmFlag = "G01"; }

                                }


                                // Mコードの読み込み
                                Rd = line.IndexOf("M") + 1;


                                // 半径ｲﾝﾀｰﾊﾞﾙ量　横方向

                                Rd = line.IndexOf("D") + 1;

                                // A line with an R word is handled as a linear move to a new Z at
                                // the current X and Y. It forces G01 and reads the Z, and it sets
                                // Fadv so that the coordinate block below skips the line.
                                Rd = line.IndexOf("R") + 1;
                                if (Rd > 0)
                                {
                                    Fadv = 1;
                                    GmFlag = "G01";
                                    //Z軸の座標取得
                                    if (line.IndexOf("Z") + 1 > 0)
                                    {
                                        // Z is taken from the text between the Z and the R, so Z
                                        // must come before R. For example, Z-5R2 gives Z1 = -5.
                                        Z1 = Double.Parse(line.Substring(line.IndexOf("Z") + 1, (line.IndexOf("R") - line.IndexOf("Z") - 1)));
                                    }

                                    apt1 = apt2;
                                    // X1 and Y1 still hold the last values read, so only the Z of
                                    // the tool point can change on this line.
                                    apt2 = new Point3d(X1 + originResult.Value.X, Y1 + originResult.Value.Y, Z1);

                                    Line TestLine2 = new Line(apt2, apt1);

                                    // 座標計算
                                    D1 = apt2.DistanceTo(apt1);
                                    // The move length is added to F1 whether or not the segment is
                                    // drawn below.
                                    F1 = F1 + D1;

                                    //line表示

                                    try
                                    {
                                        // This thins the display. With Mabiki at 5, GCount reaches
                                        // 5 on every fifth segment, which is drawn and resets the
                                        // count; the other four are built but never appended. The
                                        // count is shared with the G01 branch below, and any
                                        // exception while appending is swallowed so parsing
                                        // continues.
                                        GCount = GCount + 1;
                                        if (Mabiki == GCount)
                                        {
                                            GCount = 0;
                                            BlockTableRecord btr2 = (BlockTableRecord)trans.GetObject(acDocDb.CurrentSpaceId, OpenMode.ForWrite, false);
                                            btr2.AppendEntity(TestLine2);
                                            trans.AddNewlyCreatedDBObject(TestLine2, true);
                                            // Colour index 3 marks cutting moves here and in the
                                            // G01 and arc branches, and index 1 marks G00 rapid
                                            // moves, so the two kinds can be told apart.
                                            TestLine2.UpgradeOpen();
                                            TestLine2.ColorIndex = 3;
                                            TestLine2.Linetype = "Continuous";
                                            TestLine2.DowngradeOpen();

                                        }
                                    }
                                    catch
                                    {
                                    }


                                }




                                // スピンドル回転のやつ
                                Rd = line.IndexOf("S") + 1;
                                // A spindle-speed word also sets Fadv, so a line such as S1000M03
                                // is not parsed for coordinates.
                                if (Rd > 0)
                                {
                                    Fadv = 1;
                                }





                                // Each word's value is cut from just after its letter up to the
                                // next expected letter in the order X, Y, Z, I, J, D, H, or else
                                // to the end of the line. Words missing from the line keep their
                                // previous values. For example, G01X10.5Y-3Z2 gives X1 = 10.5
                                // (between X and Y), Y1 = -3 (between Y and Z) and Z1 = 2 (to the
                                // end).
                                if (Fadv == 0)
                                {
                                    //Ｘの座標　座標計算
                                    Rd = line.IndexOf("X") + 1;
                                    //Ｙの座標　座標計算
                                    int Rd1 = line.IndexOf("Y") + 1;
                                    //Ｚの座標　座標計算
                                    int Rd2 = line.IndexOf("Z") + 1;
                                    //I座標　座標計算
                                    int Rd3 = line.IndexOf("I") + 1;
                                    //D座標　座標計算
                                    int Rd5 = line.IndexOf("D") + 1;
                                    //H座標　座標計算
                                    int Rd6 = line.IndexOf("H") + 1;


                                    //Xの座標取得
                                    if (Rd > 0 && Rd1 > 0)
                                    {
                                        // When both X and Y are present, X ends at the Y. X must
                                        // therefore come before Y, or the length goes negative and
                                        // Substring throws.
                                        X1 = Double.Parse(line.Substring(line.IndexOf("X") + 1, (line.IndexOf("Y") - line.IndexOf("X") - 1)));
                                    }
                                    if (Rd > 0 && Rd1 <= 0 && Rd2 <= 0)
                                    {
                                        // An X with no Y and no Z after it is read to the end of
                                        // the line, so G00X25 gives 25.
                                        X1 = Double.Parse(line.Substring(line.IndexOf("X") + 1));
                                    }
                                    // When Z follows X on a line without Y, X is read up to the
                                    // Z instead of to the end of the line.
                                    if (Rd > 0 && Rd1 <= 0 && Rd2 > 0)
                                    {
                                        X1 = Double.Parse(line.Substring(line.IndexOf("X") + 1, (line.IndexOf("Z") - line.IndexOf("X") - 1)));
                                    }

                                    //Yの座標取得
                                    if (Rd1 > 0 && Rd2 > 0 && Rd5 <= 0)
                                    {
                                        // When Y is followed by Z, the Y value ends at the Z.
                                        // Lines that also have a D word skip the first three Y
                                        // rules.
                                        Y1 = Double.Parse(line.Substring(line.IndexOf("Y") + 1, (line.IndexOf("Z") - line.IndexOf("Y") - 1)));
                                    }
                                    // When Y is followed by an arc offset and no Z, the Y value
                                    // ends at the I. For example, G02X5Y10I3J0 gives X1 = 5, Y1 =
                                    // 10, I1 = 3 and J1 = 0.
                                    if (Rd1 > 0 && Rd2 <= 0 && Rd3 > 0 && Rd5 <= 0)
                                    {
                                        Y1 = Double.Parse(line.Substring(line.IndexOf("Y") + 1, (line.IndexOf("I") - line.IndexOf("Y") - 1)));
                                    }
                                    // A Y that is the last word on the line is read to the end.
                                    if (Rd1 > 0 && Rd2 <= 0 && Rd3 <= 0 && Rd5 <= 0)
                                    {
                                        Y1 = Double.Parse(line.Substring(line.IndexOf("Y") + 1));
                                    }
                                    if (Rd1 > 0 && Rd2 <= 0 && Rd3 <= 0 && Rd5 > 0)
                                    {
                                        // When Y is followed by a D word, the Y value ends at the
                                        // D. This is the only Y rule that accepts a D.
                                        Y1 = Double.Parse(line.Substring(line.IndexOf("Y") + 1, (line.IndexOf("D") - line.IndexOf("Y") - 1)));
                                    }

                                    //Zの座標取得
                                    if (Rd2 > 0 && Rd3 <= 0 && Rd6 <= 0)
                                    {
                                        Z1 = Double.Parse(line.Substring(line.IndexOf("Z") + 1));
                                    }
                                    // When an H word is present, Z ends at the H, so Z-2H1 gives
                                    // Z1 = -2.
                                    if (Rd2 > 0 && Rd6 > 0)
                                    {
                                        Z1 = Double.Parse(line.Substring(line.IndexOf("Z") + 1, (line.IndexOf("H") - line.IndexOf("Z") - 1)));
                                    }

                                    //円弧中心Ｉの座標取得
                                    if (Rd3 > 0)
                                    {
                                        I1 = Double.Parse(line.Substring(line.IndexOf("I") + 1, ((line.IndexOf("J") + 1 > 0 ? line.IndexOf("J") : line.Length) - line.IndexOf("I") - 1)));
                                        J1 = line.IndexOf("J") + 1 > 0 ? Double.Parse(line.Substring(line.IndexOf("J") + 1)) : 0;
                                    }




                                    if (R1 == 0)
                                    {
                                        if (Rd1 > 0 || Rd2 > 0 || Rd > 0 || Rd3 > 0)
                                        {
                                            apt2 = new Point3d(X1 + originResult.Value.X, Y1 + originResult.Value.Y, Z1);
                                            R1 = 1;
                                        }
                                    }

                                    else
                                    {
                                        // Lines with none of X, Y, Z or I, such as a lone G word,
                                        // draw nothing and only update the modal state.
                                        if (Rd1 > 0 || Rd2 > 0 || Rd > 0 || Rd3 > 0)
                                        {

                                            // Rapid moves are always drawn, without the thinning
                                            // count, in colour index 1. Their length also counts
                                            // toward F1.
                                            if (GmFlag == "G00")
                                            {
                                                apt1 = apt2;
                                                apt2 = new Point3d(X1 + originResult.Value.X, Y1 + originResult.Value.Y, Z1);
                                                Line TestLine2 = new Line(apt2, apt1);

                                                // 座標計算
                                                D1 = apt2.DistanceTo(apt1);
                                                F1 = F1 + D1;

                                                //line表示

                                                try
                                                {
                                                    BlockTableRecord btr2 = (BlockTableRecord)trans.GetObject(acDocDb.CurrentSpaceId, OpenMode.ForWrite, false);
                                                    btr2.AppendEntity(TestLine2);
                                                    trans.AddNewlyCreatedDBObject(TestLine2, true);
                                                    TestLine2.UpgradeOpen();
                                                    TestLine2.ColorIndex = 1;
                                                    TestLine2.DowngradeOpen();
                                                }
                                                catch
                                                {
                                                }

                                            }

                                            // Linear moves share GCount with R lines, so thinning
                                            // counts both kinds together.
                                            if (GmFlag == "G01")


                                            {

                                                apt1 = apt2;
                                                apt2 = new Point3d(X1 + originResult.Value.X, Y1 + originResult.Value.Y, Z1);
                                                Line TestLine2 = new Line(apt2, apt1);

                                                // 座標計算
                                                D1 = apt2.DistanceTo(apt1);
                                                F1 = F1 + D1;

                                                //line表示

                                                try
                                                {
                                                    GCount = GCount + 1;
                                                    if (Mabiki == GCount)
                                                    {
                                                        GCount = 0;
                                                        BlockTableRecord btr2 = (BlockTableRecord)trans.GetObject(acDocDb.CurrentSpaceId, OpenMode.ForWrite, false);
                                                        btr2.AppendEntity(TestLine2);
                                                        trans.AddNewlyCreatedDBObject(TestLine2, true);
                                                        TestLine2.UpgradeOpen();
                                                        TestLine2.ColorIndex = 3;
                                                        TestLine2.Linetype = "Continuous";
                                                        TestLine2.DowngradeOpen();

                                                    }
                                                }
                                                catch
                                                {
                                                }

                                            }

                                            // This branch draws a clockwise arc. The centre is the
                                            // start point plus (I1, J1), and the radius is the
                                            // distance from the start point to that centre; the
                                            // end point's own distance to the centre is not used.
                                            if (GmFlag == "G02")
                                            {
                                                apt1 = apt2;
                                                apt2 = new Point3d(X1 + originResult.Value.X, Y1 + originResult.Value.Y, Z1);
                                                apt3 = new Point3d(apt1.X + I1, apt1.Y + J1, Z1);
                                                R2 = apt1.DistanceTo(apt3);

                                                // 角度計算

                                                ptOnXAxis = Polar2Points(new Point2d(apt3.X, apt3.Y), 0, 10);
                                                // v1 is the reference direction from the centre to
                                                // the point returned by Polar2Points. v2 and v3
                                                // point from the centre to the start point and the
                                                // end point.
                                                Vector2d v1 = new Point2d(apt3.X, apt3.Y).GetVectorTo(ptOnXAxis);
                                                Vector2d v2 = new Point2d(apt3.X, apt3.Y).GetVectorTo(new Point2d(apt1.X, apt1.Y));
                                                Vector2d v3 = new Point2d(apt3.X, apt3.Y).GetVectorTo(new Point2d(apt2.X, apt2.Y));
                                                // GetAngleTo returns an unsigned angle between 0 and
                                                // π, so the two checks below move points on or below
                                                // the centre's Y into the lower half, with 6.28318
                                                // standing for a full turn. For example, if v1 lies
                                                // along +X, a start point straight below the centre
                                                // gives π/2 here and then becomes 6.28318 − 1.5708 ≈
                                                // 4.712.
                                                Double D3 = v1.GetAngleTo(v2);

                                                Double D4 = v1.GetAngleTo(v3);
                                                double D5 = apt1.Y - apt3.Y;
                                                double D6 = apt2.Y - apt3.Y;
                                                if (D5 <= 0) { D3 = 6.28318 - D3; }
                                                if (D6 <= 0) { D4 = 6.28318 - D4; }

                                                if (Rd <= 0 && Rd1 <= 0 && Rd2 <= 0 && Rd3 > 0)
                                                {
                                                    D4 = 0;
                                                    D3 = 6.28318;
                                                }






                                                // Arc runs counter-clockwise from its start angle to
                                                // its end angle. The clockwise move is therefore
                                                // built from the end-point angle D4 to the
                                                // start-point angle D3, which gives the same curve
                                                // traced the other way.
                                                Arc TestLine2 = new Arc(apt3, R2, D4, D3);
                                                // The 6.28318 factors cancel, leaving R2 × (D3 −
                                                // D4), and a negative result wraps by one
                                                // circumference. For example, R2 = 10, D3 = 1.0 and
                                                // D4 = 5.0 give −40, and adding 62.83 yields 22.83.
                                                double arcLength = 6.28318 * R2 / 6.28318 * (D3 - D4);
                                                if (arcLength < 0) { arcLength = arcLength + 6.28318 * R2; }
                                                F1 = F1 + arcLength;

                                                try
                                                {
                                                    // Arcs are not thinned and are appended on every G02
                                                    // or G03 line.
                                                    BlockTableRecord btr2 = (BlockTableRecord)trans.GetObject(acDocDb.CurrentSpaceId, OpenMode.ForWrite, false);
                                                    btr2.AppendEntity(TestLine2);
                                                    trans.AddNewlyCreatedDBObject(TestLine2, true);
                                                    TestLine2.UpgradeOpen();
                                                    TestLine2.ColorIndex = 3;
                                                    TestLine2.Linetype = "Continuous";
                                                    TestLine2.DowngradeOpen();

                                                }
                                                catch
                                                {
                                                }
                                            }



                                            // This branch draws a counter-clockwise arc, built
                                            // like the G02 case but with the angles the other way
                                            // round. The Arc runs from the start angle D3 to the
                                            // end angle D4, and the length is R2 × (D4 − D3),
                                            // wrapped by one circumference when negative.
                                            if (GmFlag == "G03")
                                            {
                                                apt1 = apt2;
                                                apt2 = new Point3d(X1 + originResult.Value.X, Y1 + originResult.Value.Y, Z1);
                                                apt3 = new Point3d(apt1.X + I1, apt1.Y + J1, Z1);
                                                R2 = apt1.DistanceTo(apt3);

                                                ptOnXAxis = Polar2Points(new Point2d(apt3.X, apt3.Y), 0, 10);
                                                Vector2d v1 = new Point2d(apt3.X, apt3.Y).GetVectorTo(ptOnXAxis);
                                                Vector2d v2 = new Point2d(apt3.X, apt3.Y).GetVectorTo(new Point2d(apt1.X, apt1.Y));
                                                Vector2d v3 = new Point2d(apt3.X, apt3.Y).GetVectorTo(new Point2d(apt2.X, apt2.Y));
                                                Double D3 = v1.GetAngleTo(v2);
                                                Double D4 = v1.GetAngleTo(v3);
                                                double D5 = apt1.Y - apt3.Y;
                                                double D6 = apt2.Y - apt3.Y;
                                                if (D5 <= 0) { D3 = 6.28318 - D3; }
                                                if (D6 <= 0) { D4 = 6.28318 - D4; }

                                                // In the full-circle case the two angles are swapped
                                                // relative to G02, so the Arc still spans 0 to
                                                // 6.28318.
                                                if (Rd <= 0 && Rd1 <= 0 && Rd2 <= 0 && Rd3 > 0)
                                                {
                                                    D3 = 0;
                                                    D4 = 6.28318;
                                                }


                                                Arc TestLine2 = new Arc(apt3, R2, D3, D4);
                                                double arcLength = 6.28318 * R2 / 6.28318 * (D4 - D3);
                                                if (arcLength < 0) { arcLength = arcLength + 6.28318 * R2; }
                                                F1 = F1 + arcLength;


                                                try
                                                {
                                                    BlockTableRecord btr2 = (BlockTableRecord)trans.GetObject(acDocDb.CurrentSpaceId, OpenMode.ForWrite, false);
                                                    btr2.AppendEntity(TestLine2);
                                                    trans.AddNewlyCreatedDBObject(TestLine2, true);
                                                    TestLine2.UpgradeOpen();
                                                    TestLine2.ColorIndex = 3;
                                                    TestLine2.Linetype = "Continuous";
                                                    TestLine2.DowngradeOpen();

                                                }
                                                catch
                                                {
                                                }
                                            }

                                        }
                                    }

                                }


                                else
                                {
                                    // A line that set Fadv skips the coordinate block and clears
                                    // the flag here, so the next line is parsed normally.
                                    Fadv = 0;
                                }

                            }

                            // This is reached only after the last line has been read. An exception
                            // raised earlier jumps to the finally block without committing.
                            trans.Commit();

                            sr.Close();
                            progressForm.Close();

                            if (Mabiki > 1)
                            {
                                docEd.WriteMessage("\n表示省略ﾓｰﾄﾞで高速表示中");
                            }
                            docEd.WriteMessage("\n加工距離は {0:####.#}mm です", F1);
                            // F2 is the last feed word read. If no feed word was read it stays 0,
                            // and the double division then gives infinity or NaN instead of
                            // throwing.
                            docEd.WriteMessage("\n加工時間は {0:###.##}H です", F1 / F2 / 60 * 2); //平均2m/minで計算

                            // おわり


                          
                        }

                        finally

                        {

                            // Dispose runs on every path out of the try block, whether or not
                            // Commit was reached.
                            if (trans != null)

                            {

                                trans.Dispose();

                            }

                        }


                        // ファイル読み終わり

                    }


                }

                // 開くファイル選択のダイアログのあと

                else
                {
                    // This is reached when the file dialog returns anything other than OK, before
                    // any file has been opened.
                    docEd.WriteMessage("\nステータス {0}", TestFile6.Status);
                    return;

                }
            }

            else

            {
                // This is shown instead of running the command when the year and month check left
                // Anken at 0.
                MessageBox.Show("体験期限が過ぎました", "体験版");

            }



        }




        /// <summary>
        /// Entry point of the NC-ARA command. The prompts run in order: depth dialog, source file,
        /// output file, then an overwrite prompt. The output is written in three stages that must
        /// keep this order: the overwriting first pass, then the appended depth passes, then the
        /// appended closing codes.
        /// </summary>
        [CommandMethod("NC-ARA")]

        public void ConvertRoughingNcData()

        {



            // Form2 shows progress, and Form3 supplies the top depth, bottom depth and step as
            // text. Form6 is shown when the output file already exists, and a Cancel result from
            // it stops the command.
            Form2 TestForm2 = new Form2();
            Form3 TestForm3 = new Form3();
            Form6 TestForm6 = new Form6();


            Document doc = GrxCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // ドキュメントのエディタを取得します。
            Editor docEd = doc.Editor;




            DateTime dt1 = DateTime.Now;

            int SYear = dt1.Year;
            int SMonth = dt1.Month;

            // sline is the pass count used for progress and h the running percentage. s counts
            // lines in the header copy, and g lets the bottom depth be clamped in only once.
            int sline;
            int h = 0;
            int s = 0;
            int g = 0;
            int Anken = 0;

            if (SYear == 2025 && SMonth == 1)
            {
                Anken = 1;
            }
            if (SYear == 2025 && SMonth == 2)
            {
                Anken = 1;
            }
            // The body runs under the same year and month gate as NC-CH.
            if (Anken == 1)
            {



                // 一行目表示

                docEd.WriteMessage("\n荒加工ＮＣデータ変換プログラム");


                // Any result other than OK from the depth dialog skips the conversion and falls
                // through to the closing messages.
                if (GrxCAD.ApplicationServices.Application.ShowModalDialog(TestForm3) == DialogResult.OK)
                {

                    // Double.Parse throws on text that is not a number, so the dialog values must
                    // be plain numbers.
                    double maxM = Double.Parse(TestForm3.testData1);
                    double minM = Double.Parse(TestForm3.testData2);
                    // The step is negated and then made positive again, so Mstep ends as the
                    // absolute value of the entered step; −2 and 2 both give 2. A zero step is
                    // stopped by the check below.
                    double Mstep = Double.Parse(TestForm3.testData3) * -1;

                    if (Mstep < 0) { Mstep = Mstep * -1; }
                    if (Mstep <= 0) { docEd.WriteMessage("\n加工ｽﾃｯﾌﾟに0は使えません、中断します"); return; }




                    // 開くファイルを選択
                    PromptFileNameResult TestFile2 = docEd.GetFileNameForOpen("元ファイルを選択");

                    // The output name is asked for only after a source file has been chosen.
                    if (TestFile2.Status == PromptStatus.OK)

                    {
                        docEd.WriteMessage("\nステータス {0}", TestFile2.Status);

                        // 開くファイルを選択

                        PromptFileNameResult TestFile3 = docEd.GetFileNameForOpen("変換ファイルを");

                        docEd.WriteMessage("\nﾌｧｲﾙ名： {0}", TestFile3.StringResult);

                        TestForm6.testData111 = TestFile3.StringResult;

                        // If the output file already exists, the Form6 dialog is shown, and a
                        // Cancel result stops the command before anything is written.
                        if (File.Exists(TestFile3.StringResult))
                        {

                            if (GrxCAD.ApplicationServices.Application.ShowModalDialog(TestForm6) == DialogResult.Cancel)
                            {
                                docEd.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                                return;
                            }
                        }

                        // The output dialog's status is checked only after the existence test,
                        // which has already used its StringResult.
                        if (TestFile3.Status == PromptStatus.OK)
                        {
                            // double型のXYZの定義 ただし使いまわし
                            double passDepth = 0;
                            // deepestZ records the lowest Z below the top depth that the first
                            // pass finds.
                            double deepestZ = 0;


                          // 一旦一行挿入しておく
                            using (StreamWriter sw6 = new StreamWriter(TestFile3.StringResult + ".TXT"))
                            {
                                s = 0;
                                // The companion text file is read from the source path plus .TXT
                                // and written to the output path plus .TXT. If the companion is
                                // missing, the StreamReader constructor throws
                                // FileNotFoundException. The first line is replaced by a name line
                                // holding the output path, and all other lines are copied
                                // unchanged.
                                using (StreamReader sr6 = new StreamReader(TestFile2.StringResult + ".TXT"))
                                {
                                    string line6;

                                    while ((line6 = sr6.ReadLine()) != null)
                                    {
                                        s = s + 1;
                                        // 1行ずつ読み込んでいく

                                        System.Console.WriteLine(line6);
                                        if (s == 1)
                                        {
                                            sw6.WriteLine("NCﾃﾞｰﾀ名=" + TestFile3.StringResult);
                                        }

                                        if (s > 1)
                                        {
                                            sw6.WriteLine(line6);
                                        }



                                    }

                                    // 読み込んだファイルを閉じる

                                    sr6.Close();

                                }


                                // 書き込んだファイルを閉じる

                                sw6.Close();

                            }


                            String line5;

                            // The progress window is modeless, so the passes below run while it is
                            // open.
                            GrxCAD.ApplicationServices.Application.ShowModelessDialog(TestForm2);

                            // The pass count uses the integer parts of the depths, and Math.Max
                            // keeps the divisor at least 1 for steps under 1. For example, maxM
                            // 10, minM 0 and step 2 give an sline of 5, so h starts at 20. Because
                            // h is an integer quotient, more than 100 passes makes it 0.
                            sline = ((int)maxM - (int)minM) / Math.Max((int)Mstep, 1);
                            if (sline < 1) { sline = 1; }
                            h = 100 / sline;

                            // 開くファイル保存
                            docEd.WriteMessage("\nステータス {0}", TestFile3.Status);

                            // This writer overwrites the output file. The later stages reopen the
                            // file in append mode, so this stage must run first.
                            using (StreamWriter sw5 = new StreamWriter(TestFile3.StringResult))
                            {
                                //ファイルの頭に％付け
                                sw5.WriteLine("%");




                                // In the first pass, each line with a Z word keeps its text before
                                // the Z and gets a new Z formatted to three decimals. Everything
                                // after the Z is taken as the Z value, so Z must be the last word;
                                // with maxM = 5, G01X10Z-3.5 becomes G01X10Z5.000.
                                using (StreamReader sr5 = new StreamReader(TestFile2.StringResult))
                                {

                                    double newZ = 0;
                                    // deepestZ starts at maxM, so only Z values below the top
                                    // depth can lower it.
                                    deepestZ = maxM;

                                    // 1行ずつ読み込んでいく

                                    while ((line5 = sr5.ReadLine()) != null)

                                    {
                                        System.Console.WriteLine(line5);


                                        if (line5.IndexOf("Z") + 1 > 0)
                                        {

                                            string textBeforeZ = line5.Substring(0, line5.IndexOf("Z"));





                                            string zText = line5.Substring(line5.IndexOf("Z") + 1);
                                            // In the first pass every Z below maxM is raised to
                                            // maxM, so it only cuts down to maxM. deepestZ keeps the
                                            // lowest Z seen below maxM.
                                            if (Double.Parse(zText) < maxM)
                                            {
                                                newZ = maxM;
                                                if (Double.Parse(zText) < deepestZ)
                                                {
                                                    deepestZ = Double.Parse(zText);
                                                }
                                            }

                                            else
                                            {
                                                newZ = Double.Parse(zText);
                                            }

                                            string zFormatted = newZ.ToString("0.000");
                                            string newLine = textBeforeZ + "Z" + zFormatted;




                                            sw5.WriteLine(newLine);
                                        }

                                        else
                                        {
                                            // Zがなければ頭につけなくていい
                                            // 不要な行を除去

                                            if (line5 != "M05" && line5 != "M09" && line5 != "%" && line5 != "M30")
                                            {
                                                // Ｚ座標以外はそのまま書き込む
                                                sw5.WriteLine(line5);
                                            }

                                        }



                                    }

                                    // 読み込んだファイルを閉じる

                                    sr5.Close();

                                }


                                // 書き込んだファイルを閉じる

                                sw5.Close();

                            }


                            
                            
                            if (deepestZ < minM)
                            {
                                deepestZ = minM;

                            }
                            else
                            {
                                deepestZ = deepestZ - Mstep;
                            }




                            // The depth passes start again at maxM and step down by Mstep. Each
                            // pass appends a full copy of the source with Z clamped to that depth.
                            passDepth = maxM;

                            // The 0.001 margin lets a depth that lands a hair below minM through
                            // floating-point steps still run. For maxM 10, minM 0 and step 3, the
                            // passes are 10, 7, 4 and 1, then −2 is clamped to 0 for one more
                            // pass, and −3 ends the loop. With step 2, the passes are 10, 8, 6, 4,
                            // 2 and 0.
                            while (passDepth >= minM - 0.001)
                            {
                                // h grows twice per pass, once before writing and once after, and
                                // values of 100 or more are not sent to the window.
                                h = h + 100 / sline;
                                if (h < 100)
                                {
                                    TestForm2.Progress = h;

                                }


                                // This writer opens the file with append set to true, so each pass
                                // adds to what the earlier stages wrote.
                                using (StreamWriter sw6 = new StreamWriter(TestFile3.StringResult, true))
                                {




                                    // Each pass reopens the source and reads it from its first
                                    // line. Lines without a Z are dropped when they are empty,
                                    // begin with M, %, F or S, or are exactly G90; the rest are
                                    // copied unchanged.
                                    using (StreamReader sr6 = new StreamReader(TestFile2.StringResult))
                                    {

                                        double newZ = 0;


                                        // 1行ずつ読み込んでいく

                                        while ((line5 = sr6.ReadLine()) != null)

                                        {
                                            System.Console.WriteLine(line5);

                                            if (line5.IndexOf("Z") + 1 > 0)
                                            {

                                                string textBeforeZ = line5.Substring(0, line5.IndexOf("Z"));





                                                string zText = line5.Substring(line5.IndexOf("Z") + 1);
                                                // Any Z below the current depth is raised to it, and
                                                // Z values at or above it are kept. At a passDepth
                                                // of 4, Z-3.5 becomes Z4.000 and Z12 becomes
                                                // Z12.000.
                                                if (Double.Parse(zText) < passDepth)
                                                {
                                                    newZ = passDepth;
                                                }
                                                else
                                                {
                                                    newZ = Double.Parse(zText);
                                                }

                                                string zFormatted = newZ.ToString("0.000");
                                                string newLine = textBeforeZ + "Z" + zFormatted;
                                                // In the depth passes, Z lines that start with G92
                                                // are left out, while the first pass keeps them.
                                                if (!line5.StartsWith("G92"))
                                                {
                                                    sw6.WriteLine(newLine);
                                                }



                                            }
                                            else


                                            {
                                                // 不要な行を除去
                                                if (line5.Length > 0 && line5.Substring(0, 1) != "M" && line5.Substring(0, 1) != "%" && line5 != "G90" && line5.Substring(0, 1) != "F" && line5.Substring(0, 1) != "S")
                                                {

                                                    // Ｚ座標以外はそのまま書き込む
                                                    sw6.WriteLine(line5);
                                                }
                                            }

                                        }

                                        // 読み込んだファイルを閉じる

                                        sr6.Close();

                                    }


                                    // 書き込んだファイルを閉じる

                                    sw6.Close();

                                }
                                h = h + 100 / sline;
                                if (h < 100)
                                {
                                    TestForm2.Progress = h;

                                }
                                passDepth = passDepth - Mstep;

                                // g allows this clamp only once, so the last pass lands exactly on
                                // minM when a step overshoots it.
                                if (passDepth < minM && passDepth + Mstep > minM && g == 0)
                                {
                                    passDepth = minM;
                                    g = 1;
                                }

                            }

                            // The closing codes are appended once, after all passes. The earlier
                            // stages drop these codes from the source, so the program ends with
                            // them here.
                            using (StreamWriter sw6 = new StreamWriter(TestFile3.StringResult, true))
                            {

                                // 最終材料送り

                                //ファイルの最後にM09足す

                                sw6.WriteLine("M05");
                                sw6.WriteLine("M09");
                                sw6.WriteLine("M30");

                                //ファイルの最後に％足す
                                sw6.WriteLine("%");

                                // 書き込んだファイルを閉じる

                                sw6.Close();

                                // The progress window is closed inside the using block, after the
                                // last write.
                                TestForm2.Close();

                            }



                        }


                        else
                        {
                            // This is reached when the output file prompt did not return OK, and
                            // no output file has been written yet.
                            docEd.WriteMessage("\nステータス {0}", TestFile3.Status);
                            return;

                        }


                    }

                    else
                    {
                        // This is reached when the source file prompt did not return OK, and no
                        // file has been read or written.
                        docEd.WriteMessage("\nステータス {0}", TestFile2.Status);
                        return;

                    }

                }

                // These messages are printed after a finished conversion and also when the depth
                // dialog was not confirmed, since that branch has no return.
                docEd.WriteMessage("\n　");
                docEd.WriteMessage("\n　");
                docEd.WriteMessage("\nNC-ARA");

                docEd.WriteMessage("\n終了します");

            }


            else
            {
                // This is shown instead of the conversion when the year and month check left Anken
                // at 0.
                MessageBox.Show("体験期限が過ぎました", "体験版");

            }

        }


    }
}
