/*
 * Builds an NC (G-code) program that clears material inside lightweight polylines picked one after
 * another, cutting rings offset from each polyline at several depths. The command first collects
 * cutting parameters through prompts and a confirmation dialog, then writes them to a summary text
 * file. For each polyline, the user picks a start point. The command places POINT entities along
 * the polyline with _measure and takes the distance from the start point to the nearest one. It
 * then runs _offset repeatedly toward the start point, reducing that distance by the offset
 * spacing each time. Each ring becomes a list of nine-field text records in dim2, and a depth loop
 * reads the list back to write plunges, G01 lines and G02/G03 arcs at every depth from the start
 * height to the end height. The header is written once, before the first ring, and the stop
 * trailer after the last polyline; many locals are shared across these stages, so the order of the
 * steps matters.
 */
using System;
using System.Collections.Generic;
using GrxCAD.Runtime;
using GrxCAD.Geometry;
using GrxCAD.DatabaseServices;
using GrxCAD.ApplicationServices;
using Application = GrxCAD.ApplicationServices.Application;
using System.IO;
using System.Windows.Forms;
using GrxCAD.EditorInput;


namespace selrenex
{
    public partial class CuttingPathPlugin : Form1
    {                                              
        /// <summary>
        /// Registers the method as the NC-POK1 command. The whole job happens inside this one
        /// method, in a fixed order: parameter prompts, dialog confirmation, the summary file, then
        /// the polyline loop that writes the NC file. A return from any prompt ends the command at
        /// once. If it happens inside the NC file's using block, that block still closes the file
        /// with whatever has been written so far.
        /// </summary>
        [CommandMethod("NC-POK1")]
        public void GenerateOpenPocket()
        {
            // testForm1 holds every cutting parameter as text in testData1 to testData10. The
            // prompts fill those fields, the modal dialog shows them, and after OK they are parsed
            // back, so a value edited in the dialog replaces the prompted one. overwriteDialog
            // appears only when the chosen output file already exists.
            Form5 testForm1 = new Form5();
            Form6 overwriteDialog = new Form6();
            // startPickX/startPickY keep the start point picked for the current polyline. Every
            // depth pass begins with a rapid move to this point, written relative to the origin
            // st_Pos.
            double startPickX = 0;
            double startPickY = 0;
            // These seven doubles receive one nine-field record at a time in the depth loop. x1/y5
            // become the segment start and x6/y2 its end. x3/y4 hold the arc centre or the
            // 9999.999 straight-move marker, x5 the angle bx, row6 the radius and x21 the end
            // angle. The field switch gives them these meanings for both cutting directions.
            double x1 = 0;
            double y2 = 0;
            double x3 = 0;
            double y4 = 0;
            double x5 = 0;
            double y5 = 0;
            double x6 = 0;
            double x21 = 0;
            double row6 = 0;
            // sx/sy change role as the command runs. They first hold vertex 0 of the picked
            // polyline, where the A label goes. Then they hold the picked start point, which feeds
            // the lead-in record. Inside the ring scan they hold each vertex in turn, so every
            // ring leaves its last vertex here.
            double sx = 0;
            double sy = 0;
            // fieldNo is the position inside the current nine-field record. It is declared at
            // method level and never reset, so it returns to 0 only because each record list holds
            // a whole number of nine-string records. One missing or extra string would shift every
            // later field.
            int fieldNo = 0;
            // compFlag records whether a G40, G41 or G42 line has already been written in the
            // current depth pass. While it is 0, the next qualifying straight move carries the
            // compensation code and sets it to 1. After that, those moves are written as plain
            // G01.
            int compFlag = 0;
            // zeroPass lets the offset distance be replaced by 0.0001 only once per polyline; it
            // is cleared after each polyline.
            int zeroPass = 0;
            // headerDone is set after the program header is written and is never cleared, so one
            // NC file receives at most one header however many polylines are picked.
            int headerDone = 0;
            Point2d cp;
            string summaryFileName;
            Polyline plZ;
            // minDist becomes the distance from the picked start point to the nearest measure
            // point on the polyline, and this is the first offset distance. It is reseeded to
            // 10000 only when the POINT selection succeeds. Otherwise it keeps the value left by
            // the previous polyline, or 0 for the first one.
            double minDist = 0;
            double dist = 0;
            // bx is a vertex's angle about its arc centre, measured from a fixed reference vector
            // and widened to a full turn; it is stored as the seventh field of the record. by is
            // measured the same way for the following vertex.
            double bx = 0;
            double by = 0;
            // Cbx/Cby carry a vertex from one scan iteration to the next. After iteration i they
            // hold vertex i+1 (or vertex i on the last one), so the next iteration reads them as
            // its own vertex. In the depth loop they serve as a swap buffer and then hold each
            // record's end point.
            double Cbx = 0;
            double Cby = 0;
            // Cpcx/Cpcy hold vertex 0 of the outline being scanned. The record for the last vertex
            // uses them as its end point, so the final record runs from the last vertex back to
            // vertex 0.
            double Cpcx = 0;
            double Cpcy = 0;
            // Rt first holds the Z of vertex 0 for the A label. From the depth loop on, it is the
            // current cutting depth, which starts at the start height and moves by the depth step.
            double Rt = 0;
            // Ra is 0 until vertex 0 of an outline has been recorded. The first iteration takes
            // the branch that reads vertex i directly, stores it in Cpcx/Cpcy and sets Ra to 1.
            // Later iterations then read their vertex from Cbx/Cby.
            int Ra = 0;
            // Rb is set to 2 before each depth loop; the closing-record branches test it to choose
            // which straight move is written.
            int Rb = 0;
            // firstRecord is 0 at the start of each depth pass and 1 after the first record, so
            // the rapid, approach and plunge lines are written once per pass.
            int firstRecord = 0;
            // direction is 1 to cut each ring in its recorded vertex order and 2 to cut the
            // reversed list; any other answer ends the command.
            int direction = 0;
            // db and adb both name the active document's database; each name only selects the
            // database a transaction is started from.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Database adb = doc.Database;
            Editor ed = doc.Editor;
            Point3d st_Pos;
            Point3d pick_Pos;
            PromptEntityResult er;
            Polyline cau;
            // dim1 and dim2 are flat lists of numbers as text with three decimals, grouped nine to
            // a record. dim2 holds the segment records of the ring being cut and is emptied after
            // that ring's depth passes. dim1 receives the first scan of the picked polyline and,
            // later, each ring's lead-in record.
            List<string> dim1 = new List<string>();
            List<string> dim2 = new List<string>();
            DateTime todayValue;
            // The current year and month are read once for the test below; the day and time play
            // no part.
            todayValue = DateTime.Now;
            int kihonYear;
            int kihonMonth;
            kihonYear = todayValue.Year;
            kihonMonth = todayValue.Month;
            int test = 0;
            int errGH = 0;
            // The command body runs only when the current year and month match one of the two
            // pairs tested here. errGH starts at 0, so either test can set it to 1. In any other
            // month, control goes to the message box in the final else.
            if ((kihonYear == 2025 && kihonMonth == 1 && errGH == 0))
            {
                errGH = 1;
            }
            if ((kihonYear == 2025 && kihonMonth == 2 && errGH == 0))
            {
                errGH = 1;
            }
            if (errGH == 1)
            {
                // The origin prompt runs in its own transaction, which is committed only when a
                // point is given. On any other status the method returns, and the using block
                // disposes the transaction uncommitted.
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    ed.WriteMessage("\n" + "開形状の自動堀込加工プログラム");
                    // The point picked here becomes st_Pos. Every X/Y word written to the NC file
                    // is a drawing coordinate minus this point, so the point acts as the program's
                    // zero.
                    PromptPointOptions PPtOpt = new PromptPointOptions("\n原点ポイント: ");
                    PromptPointResult PPtRes = ed.GetPoint(PPtOpt);
                    if (PPtRes.Status == PromptStatus.OK)
                    {
                        // Echoes the picked origin with three decimals on each axis.
                        ed.WriteMessage("\n" + "X{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", PPtRes.Value.X, PPtRes.Value.Y, PPtRes.Value.Z);
                        // The buffer runs two commands through acedCmd. osnap with none turns off
                        // running object snaps, so later points passed to commands are not pulled
                        // onto nearby geometry. text at the picked origin, with height 5, rotation
                        // 0 and the string O, marks the origin in the drawing.
                        using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)LispDataType.Text, "osnap"), new TypedValue((int)LispDataType.Text, "none"),
                                                                  new TypedValue((int)LispDataType.Text, "text"), new TypedValue((int)LispDataType.Point2d, new Point2d(PPtRes.Value.X, PPtRes.Value.Y)),
                                                                  new TypedValue((int)LispDataType.Double, 5), new TypedValue((int)LispDataType.Double, 0), new TypedValue((int)LispDataType.Text, "O")))
                        {
                            acedCmd(rb.ResbufObject);
                        }
                        // st_Pos is also the base point of the dashed rubber-band line for the
                        // setting point prompt below.
                        st_Pos = PPtRes.Value;
                        tr.Commit();
                    }
                    else
                    {
                        // This echo-then-return pattern repeats after every prompt: any status
                        // other than OK ends the command at that step.
                        ed.WriteMessage("\n" + "ステータス {0}", PPtRes.Status);
                        return;
                    }
                }
                ed.SelectImplied();
                // The chosen path names the NC output file; the summary file name is built from
                // it.
                PromptFileNameResult pr = ed.GetFileNameForOpen("NCデータ作成ファイルを記入");
                ed.WriteMessage("\n" + "ﾌｧｲﾙ名： {0}", pr.StringResult);
                // The path is handed to overwriteDialog so the dialog can show it.
                overwriteDialog.testData111 = pr.StringResult;
                // File.Exists is evaluated first, so the overwrite dialog appears only for an
                // existing file. Cancel stops the command there. OK lets the StreamWriter below
                // replace the file's contents.
                if ((File.Exists(pr.StringResult) == true) && (Application.ShowModalDialog(overwriteDialog) == DialogResult.Cancel))
                {
                    ed.WriteMessage("\n" + "ﾌﾟﾛｸﾞﾗﾑを中断します");
                    return;
                }
                // The file prompt's status is tested only after the overwrite check. When it is
                // not OK, every step down to the closing U is skipped and nothing is written.
                if (pr.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n" + "結果は {0} です", pr.StringResult);
                    // For example, an output path of part.nc gives the summary file part.nc.txt in
                    // the same folder.
                    summaryFileName = pr.StringResult + ".txt";
                    // The feed rate is asked for as an integer and stored as text with three
                    // decimals, so 1200 becomes 1200.000. It is parsed back as a double after the
                    // dialog, and the header writes it with no decimals, as F1200.
                    PromptIntegerOptions PIOpt = new PromptIntegerOptions("\n工具送り速度は:");
                    PromptIntegerResult PIRes = ed.GetInteger(PIOpt);
                    if (PIRes.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n" + "結果は {0} です", PIRes.Value);
                        testForm1.testData1 = PIRes.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\n" + "ステータス {0}", PIRes.Status);
                        return;
                    }
                    // Spindle speed follows the same path as the feed rate and reaches the header
                    // as an S word with no decimals.
                    PIOpt = new PromptIntegerOptions("\n工具回転数は:");
                    PIRes = ed.GetInteger(PIOpt);
                    if (PIRes.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n" + "結果は {0} です", PIRes.Value);
                        testForm1.testData2 = PIRes.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\n" + "ステータス {0}", PIRes.Status);
                        return;
                    }
                    PromptDoubleOptions PDOpt = new PromptDoubleOptions("\n早送り高さは:");
                    PromptDoubleResult PDRes = ed.GetDouble(PDOpt);
                    // PDResRapid keeps the rapid height result because PDRes is reused by every
                    // later double prompt. Its Value is echoed as the Z of the setting point.
                    PromptDoubleResult PDResRapid = PDRes;
                    if (PDRes.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n" + "結果は {0} です", PDRes.Value);
                        testForm1.testData3 = PDRes.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\n" + "ステータス {0}", PDRes.Status);
                        return;
                    }
                    // The start height is the depth of the first cutting pass. Plus 5, it is also
                    // the approach height before each plunge.
                    PDOpt = new PromptDoubleOptions("\n加工開始高さは:");
                    PDRes = ed.GetDouble(PDOpt);
                    if (PDRes.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n" + "結果は {0} です", PDRes.Value);
                        testForm1.testData4 = PDRes.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\n" + "ステータス {0}", PDRes.Status);
                        return;
                    }
                    // The end height is the lowest depth cut; the depth loop clamps its last pass
                    // to it.
                    PDOpt = new PromptDoubleOptions("\n加工終了高さは:");
                    PDRes = ed.GetDouble(PDOpt);
                    if (PDRes.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n" + "結果は {0} です", PDRes.Value);
                        testForm1.testData5 = PDRes.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\n" + "ステータス {0}", PDRes.Status);
                        return;
                    }
                    // The depth step is added to the current depth after each pass, so it must be
                    // negative; the check after the dialog enforces that.
                    PDOpt = new PromptDoubleOptions("\n加工ｽﾃｯﾌﾟは:");
                    PDRes = ed.GetDouble(PDOpt);
                    if (PDRes.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n" + "結果は {0} です", PDRes.Value);
                        testForm1.testData6 = PDRes.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\n" + "ステータス {0}", PDRes.Status);
                        return;
                    }


                    // The setting point is picked with a dashed rubber-band line from the origin.
                    // Only its offset from the origin is kept, and that offset goes into the G92
                    // and G00 lines of the header.
                    PromptPointOptions PPtOpt1 = new PromptPointOptions("\n座標系設定ポイント: ");
                    PPtOpt1.BasePoint = st_Pos;
                    PPtOpt1.UseBasePoint = true;
                    PPtOpt1.UseDashedLine = true;
                    PromptPointResult PPtRes1 = ed.GetPoint(PPtOpt1);
                    if (PPtRes1.Status == PromptStatus.OK)
                    {
                        // The Z shown is the rapid height entered earlier, not the Z of the picked
                        // point.
                        ed.WriteMessage("\n" + "X{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", PPtRes1.Value.X, PPtRes1.Value.Y, PDResRapid.Value);
                        // For example, an origin at 100,50 and a setting point at 130,40 store
                        // 30.000 and -10.000.
                        testForm1.testData7 = (PPtRes1.Value.X - st_Pos.X).ToString("0.000");
                        testForm1.testData8 = (PPtRes1.Value.Y - st_Pos.Y).ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\n" + "ステータス {0}", PPtRes1.Status);
                        return;
                    }
                                       
                    // The offset spacing is how far each ring moves toward the polyline from the
                    // one before it. It must be positive, and the check after the dialog enforces
                    // that.
                    PDOpt = new PromptDoubleOptions("\nｵﾌｾｯﾄ間隔は:");
                    PDRes = ed.GetDouble(PDOpt);
                    if (PDRes.Status == PromptStatus.OK)
                    {
                        testForm1.testData9 = PDRes.Value.ToString("0.000");
                        ed.WriteMessage("\n" + "結果は {0} です", PDRes.Value);
                    }
                    else
                    {
                        ed.WriteMessage("\n" + "ステータス {0}", PDRes.Status);
                        return;
                    }
                    // The compensation code is read as a double: 0 selects G40, 1 selects G41 and
                    // 2 selects G42. Any other value, including a fraction such as 1.5, fails the
                    // range test below and ends the command.
                    PDOpt = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");
                    PDRes = ed.GetDouble(PDOpt);
                    if (PDRes.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n" + "工具径補正は" + "{0}", PDRes.Value);
                        // Formatting a whole double as text gives plain digits such as 1, which
                        // Int32.Parse reads back after the dialog.
                        testForm1.testData10 = PDRes.Value.ToString();
                    }
                    else
                    {
                        ed.WriteMessage("\n" + "ステータス {0}", PDRes.Status);
                        return;
                    }
                    if (PDRes.Value != 0 && PDRes.Value != 1 && PDRes.Value != 2)
                    {
                        ed.WriteMessage("\n入力値が範囲外です、中断します");
                        return;
                    }
                    // The dialog lets the user review and edit every value. Any result other than
                    // OK skips the rest of the job and goes straight to the closing U.
                    if (Application.ShowModalDialog(testForm1) == DialogResult.OK)
                    {
                        // Every value is parsed again from the dialog's text, so edits made there
                        // take effect. Double.Parse throws FormatException if a field no longer
                        // holds a number in the current culture.
                        double feedRate = Double.Parse(testForm1.testData1);
                        double spindleSpeed = Double.Parse(testForm1.testData2);
                        double rapidHeight = Double.Parse(testForm1.testData3);
                        double startHeight = Double.Parse(testForm1.testData4);
                        double endHeight = Double.Parse(testForm1.testData5);
                        double depthStep = Double.Parse(testForm1.testData6);
                        // A step of zero would leave the depth unchanged, and the depth loop would
                        // never end. A positive step would move away from the end height. Both are
                        // refused here.
                        if (depthStep >= 0) { ed.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します"); return; }
                        double offsetPitch = Double.Parse(testForm1.testData9);
                        // The offset distance falls by this spacing on every ring. A zero or
                        // negative spacing would keep the ring loop running, so it is refused.
                        if (offsetPitch <= 0) { ed.WriteMessage("\nｵﾌｾｯﾄ間隔はプラスの値を入力してください、中断します"); return; }
                        double settingX = Double.Parse(testForm1.testData7);
                        double settingY = Double.Parse(testForm1.testData8);
                        // rapidHeight2 reads the rapid height field again (testData3), not the
                        // compensation field.
                        double rapidHeight2 = Double.Parse(testForm1.testData3);
                        // testData11 selects the compensation word for every compensated move. The
                        // summary below writes the matching code for 0, 1 or 2.
                        int testData11 = Int32.Parse(testForm1.testData10);

                        // The summary file is a plain-text list of the parameters. Constructing a
                        // StreamWriter on a path replaces any existing file, and this one is
                        // closed before the NC file is opened.
                        StreamWriter sw = new StreamWriter(summaryFileName);
                        sw.WriteLine("NCﾃﾞｰﾀ名=" + pr.StringResult);
                        sw.WriteLine("");
                        sw.WriteLine("工具送り速度=" + feedRate.ToString());
                        sw.WriteLine("工具回転数=" + spindleSpeed.ToString());
                        sw.WriteLine("早送り高さ=" + rapidHeight.ToString());
                        sw.WriteLine("加工開始高さ=" + startHeight.ToString());
                        sw.WriteLine("加工終了高さ=" + endHeight.ToString());
                        sw.WriteLine("加工ｽﾃｯﾌﾟ=" + depthStep.ToString());
                        sw.WriteLine("");
                        // The coordinate-system values are the setting point relative to the
                        // origin, as the dialog held them.
                        sw.WriteLine("座標系設定 X=" + settingX.ToString("0.000"));
                        sw.WriteLine("座標系設定 Y=" + settingY.ToString("0.000"));
                        sw.WriteLine("ｵﾌｾｯﾄ間隔=" + offsetPitch.ToString("0.000"));
                        sw.WriteLine("");
                        // Exactly one of these three lines is written, because the earlier range
                        // test limited the prompted value to 0, 1 or 2.
                        if (testData11 == 0) { sw.WriteLine("工具径補正　G40"); }
                        if (testData11 == 1) { sw.WriteLine("工具径補正　G41"); }
                        if (testData11 == 2) { sw.WriteLine("工具径補正　G42"); }
                        sw.WriteLine("");
                        sw.Close();
                        // sw1 stays open across all polylines picked in the loop below. The
                        // program trailer is written just before it closes.
                        using (StreamWriter sw1 = new StreamWriter(pr.StringResult))
                        {
                            // classGetEnt is constructed with the prompt text. Its GetEnt result
                            // supplies the pick status and the picked entity's ObjectId.
                            classGetEnt polylinePick = new classGetEnt("\nポリラインを選択:");
                            if (polylinePick.GetEnt.Status != PromptStatus.OK)
                            {
                                ed.WriteMessage("\n" + "ステータス {0}", polylinePick.GetEnt.Status);
                                return;
                            }
                            ed.WriteMessage("\n" + "図形は: {0}", polylinePick.GetEnt.ObjectId.ObjectClass.DxfName);
                            // The DXF class name must be LWPOLYLINE. Any other entity ends the
                            // command before the first polyline, leaving the NC file empty.
                            if (polylinePick.GetEnt.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                            {
                                ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                return;
                            }
                            // One pass of this loop handles one picked polyline, covering all its
                            // offset rings and depths. Picking anything other than an LWPOLYLINE,
                            // or ending the pick, ends the loop, and the program trailer is then
                            // written.
                            do
                            {
                                // tr1 covers the whole processing of one polyline, including all
                                // its rings. It is committed after the recolouring and disposed in
                                // the finally block whether or not an exception occurs.
                                Transaction tr1 = db.TransactionManager.StartTransaction();
                                try
                                {
                                    er = polylinePick.GetEnt;
                                    // The polyline is opened for read and upgraded only to set
                                    // colour index 3, which marks it in the drawing as processed,
                                    // then downgraded again.
                                    plZ = tr1.GetObject(er.ObjectId, OpenMode.ForRead) as Polyline;
                                    plZ.UpgradeOpen();
                                    plZ.ColorIndex = 3;
                                    plZ.DowngradeOpen();
                                    test = 0;
                                    if ((plZ != null))
                                    {
                                        // This first scan walks every vertex of the picked
                                        // polyline and builds nine-field records in dim1, in the
                                        // same layout the ring scan uses. Along the way it leaves
                                        // vertex 0 in sx/sy and its Z in Rt for the A label, and
                                        // it updates Cbx/Cby and Cpcx/Cpcy.
                                        for (int i = 0; i <= plZ.NumberOfVertices - 1; i++)
                                        {
                                            // test is 0 only on the first vertex here, so sx, sy
                                            // and Rt capture vertex 0 and later vertices do not
                                            // overwrite them.
                                            if (test == 0)
                                            {
                                                sx = plZ.GetPoint3dAt(i).X;
                                                sy = plZ.GetPoint3dAt(i).Y;
                                                plZ.GetPoint3dAt(i + 1);
                                                Rt = plZ.GetPoint3dAt(i).Z;
                                                test = 1;
                                            }
                                            plZ.GetSegmentType(i);
                                            // With Ra set, the vertex comes from Cbx/Cby, which
                                            // the previous iteration left at vertex i; the other
                                            // branch reads vertex i directly.
                                            if (Ra != 0)
                                            {
                                                CircularArc3d CA1 = plZ.GetArcSegmentAt(i);
                                                // The reference for all vertex angles is the vector
                                                // from the centre to the point Polar2Points returns
                                                // for angle 0 and length 10.
                                                cp = Polar2Points(new Point2d(CA1.Center.X, CA1.Center.Y), 0, 10);
                                                Vector2d Ve1 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(cp);
                                                Vector2d Ve2 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(Cbx, Cby));
                                                Vector2d Ve3 = Ve2;
                                                // The last vertex has no following vertex, so Ve3
                                                // points to Cpcx/Cpcy instead.
                                                if (i == plZ.NumberOfVertices - 1)
                                                {
                                                    Ve3 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(Cpcx, Cpcy));
                                                }
                                                else
                                                {
                                                    Ve3 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(plZ.GetPoint3dAt(i + 1).X, plZ.GetPoint3dAt(i + 1).Y));
                                                }
                                                // GetAngleTo returns an unsigned angle between 0 and
                                                // pi, so on its own it cannot tell a vertex above
                                                // the centre from its mirror image below.
                                                bx = Ve1.GetAngleTo(Ve2);
                                                by = Ve1.GetAngleTo(Ve3);
                                                // For a vertex at or below the centre's Y, the angle
                                                // is replaced by 6.28318 minus itself, which turns
                                                // it into a full-turn angle. For example, 1.0 for a
                                                // vertex below the centre becomes 5.28318.
                                                if ((Cby - CA1.Center.Y) <= 0)
                                                {
                                                    bx = (6.28318 - bx);
                                                    by = (6.28318 - by);
                                                }
                                                if (((Cby - CA1.Center.Y) > 0) && bx > 3.14159)
                                                {
                                                    bx = (6.28318 - bx);
                                                    by = (6.28318 - by);
                                                }
                                                Polar2Points(new Point2d(CA1.Center.X, CA1.Center.Y), bx + CA1.EndAngle, CA1.Radius);
                                                // An arc of radius exactly 1 centred at the drawing
                                                // origin is recorded as a straight move. The centre
                                                // fields get the 9999.999 marker, and the last three
                                                // fields get 0.001 on the last vertex or 0.000
                                                // otherwise. The depth loop keys on these markers.
                                                if (CA1.Radius == 1)
                                                {
                                                    if ((CA1.Center.X == 0 && CA1.Center.Y == 0))
                                                    {
                                                        if (i == plZ.NumberOfVertices - 1)
                                                        {
                                                            // For the last vertex the end point is Cpcx/Cpcy,
                                                            // the vertex 0 stored by the first iteration, so the
                                                            // record closes the outline.
                                                            dim1.Add(Cpcx.ToString("0.000"));
                                                            dim1.Add(Cpcy.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            dim1.Add(plZ.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                            dim1.Add(plZ.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                        }
                                                        // The start point of every record is vertex i
                                                        // itself, after the end point.
                                                        dim1.Add(plZ.GetPoint3dAt(i).X.ToString("0.000"));
                                                        dim1.Add(plZ.GetPoint3dAt(i).Y.ToString("0.000"));
                                                        dim1.Add("9999.999");
                                                        dim1.Add("9999.999");
                                                        if (i == plZ.NumberOfVertices - 1)
                                                        {
                                                            dim1.Add("0.001");
                                                            dim1.Add("0.001");
                                                            dim1.Add("0.001");
                                                        }
                                                        else
                                                        {
                                                            dim1.Add("0.000");
                                                            dim1.Add("0.000");
                                                            dim1.Add("0.000");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (i == plZ.NumberOfVertices - 1)
                                                        {
                                                            dim1.Add(Cpcx.ToString("0.000"));
                                                            dim1.Add(Cpcy.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            dim1.Add(plZ.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                            dim1.Add(plZ.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                        }
                                                        dim1.Add(plZ.GetPoint3dAt(i).X.ToString("0.000"));
                                                        dim1.Add(plZ.GetPoint3dAt(i).Y.ToString("0.000"));
                                                        // An arc record lists end X, end Y, start X, start
                                                        // Y, centre X, centre Y, bx, radius and end angle,
                                                        // each with three decimals.
                                                        dim1.Add(CA1.Center.X.ToString("0.000"));
                                                        dim1.Add(CA1.Center.Y.ToString("0.000"));
                                                        dim1.Add(bx.ToString("0.000"));
                                                        dim1.Add((CA1.Radius).ToString("0.000"));
                                                        dim1.Add((CA1.EndAngle).ToString("0.000"));
                                                    }
                                                }
                                                else
                                                {
                                                    if (i == plZ.NumberOfVertices - 1)
                                                    {
                                                        dim1.Add(Cpcx.ToString("0.000"));
                                                        dim1.Add(Cpcy.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        dim1.Add(plZ.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        dim1.Add(plZ.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }
                                                    dim1.Add(plZ.GetPoint3dAt(i).X.ToString("0.000"));
                                                    dim1.Add(plZ.GetPoint3dAt(i).Y.ToString("0.000"));
                                                    dim1.Add(CA1.Center.X.ToString("0.000"));
                                                    dim1.Add(CA1.Center.Y.ToString("0.000"));
                                                    dim1.Add(bx.ToString("0.000"));
                                                    dim1.Add((CA1.Radius).ToString("0.000"));
                                                    dim1.Add((CA1.EndAngle).ToString("0.000"));
                                                }
                                            }
                                            else
                                            {
                                                // Only an iteration with Ra still 0 comes here,
                                                // which is normally the first vertex; it measures
                                                // the angle to vertex i read directly from the
                                                // polyline.
                                                CircularArc3d CA1 = plZ.GetArcSegmentAt(i);
                                                cp = Polar2Points(new Point2d(CA1.Center.X, CA1.Center.Y), 0, 10);
                                                Vector2d Ve1 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(cp);
                                                Vector2d Ve2 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(plZ.GetPoint3dAt(i).X, plZ.GetPoint3dAt(i).Y));
                                                Vector2d Ve3 = Ve2;
                                                if (i == plZ.NumberOfVertices - 1)
                                                {
                                                    Ve3 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(Cpcx, Cpcy));
                                                }
                                                else
                                                {
                                                    Ve3 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(plZ.GetPoint3dAt(i + 1).X, plZ.GetPoint3dAt(i + 1).Y));
                                                }
                                                bx = Ve1.GetAngleTo(Ve2);
                                                by = Ve1.GetAngleTo(Ve3);
                                                // Here the below-centre test uses vertex i's own Y,
                                                // because Cbx/Cby do not yet hold this vertex.
                                                if ((plZ.GetPoint3dAt(i).Y - CA1.Center.Y) <= 0)
                                                {
                                                    bx = (6.28318 - bx);
                                                    by = (6.28318 - by);
                                                }
                                                if (((plZ.GetPoint3dAt(i).Y - CA1.Center.Y) > 0) && bx > 3.14159)
                                                {
                                                    bx = (6.28318 - bx);
                                                    by = (6.28318 - by);
                                                }
                                                Polar2Points(new Point2d(CA1.Center.X, CA1.Center.Y), bx + CA1.EndAngle, CA1.Radius);
                                                if (CA1.Radius == 1)
                                                {
                                                    if ((CA1.Center.X == 0 && CA1.Center.Y == 0))
                                                    {
                                                        if (i == plZ.NumberOfVertices - 1)
                                                        {
                                                            dim1.Add(Cpcx.ToString("0.000"));
                                                            dim1.Add(Cpcy.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            dim1.Add(plZ.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                            dim1.Add(plZ.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                        }
                                                        dim1.Add(plZ.GetPoint3dAt(i).X.ToString("0.000"));
                                                        dim1.Add(plZ.GetPoint3dAt(i).Y.ToString("0.000"));
                                                        dim1.Add("9999.999");
                                                        dim1.Add("9999.999");
                                                        if (i == plZ.NumberOfVertices - 1)
                                                        {
                                                            dim1.Add("0.001");
                                                            dim1.Add("0.001");
                                                            dim1.Add("0.001");
                                                        }
                                                        else
                                                        {
                                                            dim1.Add("0.000");
                                                            dim1.Add("0.000");
                                                            dim1.Add("0.000");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (i == plZ.NumberOfVertices - 1)
                                                        {
                                                            dim1.Add(Cpcx.ToString("0.000"));
                                                            dim1.Add(Cpcy.ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            dim1.Add(plZ.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                            dim1.Add(plZ.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                        }
                                                        dim1.Add(plZ.GetPoint3dAt(i).X.ToString("0.000"));
                                                        dim1.Add(plZ.GetPoint3dAt(i).Y.ToString("0.000"));
                                                        dim1.Add(CA1.Center.X.ToString("0.000"));
                                                        dim1.Add(CA1.Center.Y.ToString("0.000"));
                                                        dim1.Add(bx.ToString("0.000"));
                                                        dim1.Add((CA1.Radius).ToString("0.000"));
                                                        dim1.Add((CA1.EndAngle).ToString("0.000"));
                                                    }
                                                }
                                                else
                                                {
                                                    if (i == plZ.NumberOfVertices - 1)
                                                    {
                                                        dim1.Add(Cpcx.ToString("0.000"));
                                                        dim1.Add(Cpcy.ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        dim1.Add(plZ.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                        dim1.Add(plZ.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                    }
                                                    dim1.Add(plZ.GetPoint3dAt(i).X.ToString("0.000"));
                                                    dim1.Add(plZ.GetPoint3dAt(i).Y.ToString("0.000"));
                                                    dim1.Add(CA1.Center.X.ToString("0.000"));
                                                    dim1.Add(CA1.Center.Y.ToString("0.000"));
                                                    dim1.Add(bx.ToString("0.000"));
                                                    dim1.Add((CA1.Radius).ToString("0.000"));
                                                    dim1.Add((CA1.EndAngle).ToString("0.000"));
                                                }
                                                // Storing vertex 0 here lets the last vertex's
                                                // record close back to it. Setting Ra sends each
                                                // later iteration to the branch that reads its
                                                // vertex from Cbx/Cby.
                                                Cpcx = plZ.GetPoint3dAt(i).X;
                                                Cpcy = plZ.GetPoint3dAt(i).Y;
                                                Ra = 1;
                                            }
                                            // Cbx/Cby are set to the next vertex so the following
                                            // iteration can use them as its own. On the last
                                            // vertex there is no next one, so the vertex itself is
                                            // kept.
                                            if (i == plZ.NumberOfVertices - 1)
                                            {
                                                Cbx = plZ.GetPoint3dAt(i).X;
                                                Cby = plZ.GetPoint3dAt(i).Y;
                                            }
                                            else
                                            {
                                                Cbx = plZ.GetPoint3dAt(i + 1).X;
                                                Cby = plZ.GetPoint3dAt(i + 1).Y;
                                            }
                                        }
                                        // test is cleared so the next scan of the same kind
                                        // captures its first vertex again.
                                        test = 0;
                                        // Committing tr1 here keeps the colour change; the
                                        // transaction object stays in scope until the finally
                                        // block disposes it.
                                        tr1.Commit();
                                        // Switches to a top view and places a text A at vertex 0,
                                        // at its elevation Rt, so the direction prompt that
                                        // follows can refer to that end of the polyline.
                                        using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)LispDataType.Text, "_view"), new TypedValue((int)LispDataType.Text, "_top"),
                                                                                  new TypedValue((int)LispDataType.Text, "text"), new TypedValue((int)LispDataType.Point3d, new Point3d(sx, sy, Rt)),
                                                                                  new TypedValue((int)LispDataType.Double, 5), new TypedValue((int)LispDataType.Double, 0), new TypedValue((int)LispDataType.Text, "A")))
                                        {
                                            acedCmd(rb.ResbufObject);
                                        }
                                    }
                                    // tAA wraps the direction and start point prompts and the
                                    // removal of the measure points; it is committed once that
                                    // cleanup is done.
                                    using (Transaction tAA = adb.TransactionManager.StartTransaction())
                                    {
                                        // Start the transaction
                                        PromptDoubleOptions PDOpt1 = new PromptDoubleOptions("\n加工方向は < A点ｽﾀｰﾄ--1 or Aの逆端点ｽﾀｰﾄ--2 >:");
                                        // The direction prompt accepts any double. The cast below
                                        // drops the fraction, so 1.9 becomes 1.
                                        PromptDoubleResult PDRes1 = ed.GetDouble(PDOpt1);
                                        if (PDRes1.Status == PromptStatus.OK)
                                        {
                                            // The direction is truncated to an int. Only 1 and 2
                                            // have meaning. Any other value ends the command
                                            // below.
                                            direction = (int)PDRes1.Value;
                                            ed.WriteMessage("\n" + "加工方向は {0} です", PDRes1.Value);
                                            // U undoes the most recent command, which removes the
                                            // A label once the direction has been answered.
                                            using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)LispDataType.Text, "U")))
                                            {
                                                acedCmd(rb.ResbufObject);
                                            }
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\n" + "ステータス {0}", PDRes1.Status);
                                            return;
                                        }
                                        if (direction != 1 && direction != 2)
                                        {
                                            ed.WriteMessage("\n入力値が範囲外です、中断します");
                                            return;
                                        }
                                        // The start point is used three ways: as the side point
                                        // for every _offset, as the point whose distance to the
                                        // polyline gives the first offset distance, and as the
                                        // rapid target before each plunge.
                                        PromptPointOptions PPtOpt2 = new PromptPointOptions("\nスタートポイントは: ");
                                        PromptPointResult PPtRes2 = ed.GetPoint(PPtOpt2);
                                        if (PPtRes2.Status == PromptStatus.OK)
                                        {
                                            ed.WriteMessage("\n" + "X{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", PPtRes2.Value.X, PPtRes2.Value.Y, PPtRes2.Value.Z);
                                            startPickX = PPtRes2.Value.X;
                                            startPickY = PPtRes2.Value.Y;
                                            // pick_Pos keeps the full 3D point for the _offset
                                            // side argument; startPickX/startPickY keep X and Y
                                            // for the NC output.
                                            pick_Pos = PPtRes2.Value;
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\n" + "ステータス {0}", PPtRes2.Status);
                                            return;
                                        }
                                        // This labels the picked start point with an "S" text. It
                                        // then runs _measure on the picked polyline with a spacing
                                        // of 1, which places POINT entities along it every drawing
                                        // unit. Those points give the distance search below its
                                        // samples. The POINT entities already in the drawing are
                                        // the user's and are kept out of the search and the erase.
                                        PromptSelectionResult userPointsRes = ed.SelectAll(new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") }));
                                        List<ObjectId> userPoints = new List<ObjectId>(userPointsRes.Status == PromptStatus.OK ? userPointsRes.Value.GetObjectIds() : new ObjectId[0]);
                                        using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)LispDataType.Text, "text"),
                                                                                  new TypedValue((int)LispDataType.Point2d, new Point2d(PPtRes2.Value.X, PPtRes2.Value.Y)),
                                                                                  new TypedValue((int)LispDataType.Double, 5), new TypedValue((int)LispDataType.Double, 0), new TypedValue((int)LispDataType.Text, "S"),
                                                                                  new TypedValue((int)LispDataType.Text, "_measure"), new TypedValue((int)LispDataType.ObjectId, er.ObjectId), new TypedValue((int)LispDataType.Double, 1)))
                                        {
                                            acedCmd(rb.ResbufObject);
                                        }
                                        // After _measure, the drawing holds the user's points plus
                                        // the new measure points, and only the new ones are
                                        // searched.
                                        SelectionFilter filter = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") });
                                        PromptSelectionResult pSR = ed.SelectAll(filter);
                                        Ra = 0;
                                        if (pSR.Status == PromptStatus.OK)
                                        {
                                            ObjectIdCollection selectionObjectIdCollection = new ObjectIdCollection(pSR.Value.GetObjectIds());
                                            // ptTran is disposed without Commit, so the erasures
                                            // made in this loop are rolled back when the using
                                            // block ends. The distance search is the lasting
                                            // result of this pass.
                                            using (Transaction ptTran = doc.TransactionManager.StartTransaction())
                                            {
                                                // Start the transaction
                                                minDist = 10000;
                                                // Only the POINT entities created by _measure are
                                                // considered; the user's own are skipped.
                                                foreach (ObjectId oid in selectionObjectIdCollection)
                                                {
                                                    if (userPoints.Contains(oid))
                                                        continue;
                                                    errGH = errGH + 1;
                                                    using (Entity et = ptTran.GetObject(oid, OpenMode.ForWrite) as Entity)
                                                    {
                                                        Point3dCollection p3dc = new Point3dCollection();
                                                        // Each POINT entity's stretch points are collected,
                                                        // and each one is tested against the start point.
                                                        et.GetStretchPoints(p3dc);
                                                        foreach (Point3d p3d in p3dc)
                                                        {
                                                            // Distance is measured in the XY plane only, because
                                                            // both points are given Z 0.
                                                            dist = (new Point3d(PPtRes2.Value.X, PPtRes2.Value.Y, 0)).DistanceTo(new Point3d(p3d.X, p3d.Y, 0));
                                                            // With <=, a later point at the same distance wins a
                                                            // tie. For example, with the start point at 0,0 and
                                                            // measure points at 3,4 and 6,8, minDist ends at 5.
                                                            if (dist <= minDist)
                                                            {
                                                                minDist = dist;
                                                                cp = new Point2d(p3d.X, p3d.Y);
                                                            }
                                                        }
                                                    }
                                                    // Erase it
                                                    ptTran.GetObject(oid, OpenMode.ForWrite).Erase();
                                                }
                                            }
                                        }
                                        //erase start point
                                        SelectionFilter filter1 = new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, "POINT") });
                                        // This second pass removes the measure points, and it
                                        // runs after the distance search. The user's own points
                                        // are kept.
                                        pSR = ed.SelectAll(filter1);
                                        // The second selection still finds the measure points
                                        // because the first pass's erasures were not committed.
                                        // This pass commits, so the measure points are removed for
                                        // good and the user's points stay.
                                        if (pSR.Status == PromptStatus.OK)
                                        {
                                            ObjectIdCollection selectionObjectIdCollection = new ObjectIdCollection(pSR.Value.GetObjectIds());
                                            using (Transaction ptTran = doc.TransactionManager.StartTransaction())
                                            { // Start the transaction
                                                foreach (ObjectId oid in selectionObjectIdCollection)
                                                {
                                                    if (userPoints.Contains(oid))
                                                        continue;
                                                    using (Entity et = ptTran.GetObject(oid, OpenMode.ForWrite) as Entity)
                                                    {
                                                        Point3dCollection p3dc = new Point3dCollection();
                                                        et.GetStretchPoints(p3dc);
                                                        // Erase it
                                                        ptTran.GetObject(oid, OpenMode.ForWrite).Erase();
                                                    }
                                                }
                                                ptTran.Commit();
                                            }
                                        }
                                        tAA.Commit();
                                        // The picked start point is copied into sx/sy so the first
                                        // ring's lead-in record starts from it.
                                        sx = PPtRes2.Value.X;
                                        sy = PPtRes2.Value.Y;
                                    }
                                    //offset
                                    for (double offsetDist = minDist; offsetDist >= 0;)
                                    {           
                                        // _offset receives the distance, the picked polyline and
                                        // the start point as the side to offset toward, and the
                                        // empty string ends the command. The new ring is then
                                        // found as the last entity created.
                                        using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)LispDataType.Text, "_offset"), new TypedValue((int)LispDataType.Double, offsetDist),
                                                                                  new TypedValue((int)LispDataType.ObjectId, er.ObjectId), new TypedValue((int)LispDataType.Point3d, pick_Pos), new TypedValue((int)LispDataType.Text, "")))
                                        {
                                            acedCmd(rb.ResbufObject);
                                        }                           
                                        // tr6 covers one ring and all its depth passes; the
                                        // finally block disposes it whatever happens inside.
                                        Transaction tr6 = adb.TransactionManager.StartTransaction();
                                        try
                                        {
                                            Rt = startHeight;
                                            // The program header is written once per output file,
                                            // before the first ring of the first polyline.
                                            // headerDone is never reset, so later polylines append
                                            // motion only.
                                            if (headerDone == 0)
                                            {
                                                // % opens the program, and G90 makes every later X,
                                                // Y and Z word absolute.
                                                sw1.WriteLine("%");
                                                sw1.WriteLine("G90");
                                                // G92 sets the work coordinate to the setting point
                                                // minus the origin, as the dialog holds it, at the
                                                // rapid height. For example, with an origin at 100,50
                                                // and a setting point at 120,50, the output is
                                                // X20.000Y0.000.
                                                sw1.WriteLine("G92X{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", settingX, settingY, rapidHeight);
                                                // S sets the spindle speed, M03 starts the spindle
                                                // clockwise, M08 turns coolant on, and F sets the
                                                // feed rate. The {0:0} format rounds speed and feed
                                                // to whole numbers.
                                                sw1.WriteLine(("S" + "{0:0}"), spindleSpeed);
                                                sw1.WriteLine(("M03"));
                                                sw1.WriteLine(("M08"));
                                                sw1.WriteLine(("F" + "{0:0}"), feedRate);
                                                // The header ends with a rapid to the setting point
                                                // at the rapid height, which leaves G00 active for
                                                // the first rapid of the first pass.
                                                sw1.WriteLine("G00X{0, 0:F3}" + "Y{1, 0:F3}" + "Z{2, 0:F3}", settingX, settingY, rapidHeight);
                                                headerDone = 1;
                                            }
                                            // dim1 is emptied for each ring and then receives only
                                            // that ring's lead-in record.
                                            dim1.Clear();
                                            // SelectLast returns the most recently created entity,
                                            // which is the ring _offset has just made.
                                            PromptSelectionResult offsetCurveRes = Application.DocumentManager.MdiActiveDocument.Editor.SelectLast();
                                            // offsetCurveRes.Value is read before offsetCurveRes.Status is checked
                                            // further down. When the selection fails, Value is
                                            // null and this line throws before the status test is
                                            // reached.
                                            if (offsetCurveRes.Value[0].ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                                            {
                                                ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                                return;
                                            }
                                            // Ra must be 0 before the ring scan so the ring's
                                            // first vertex goes through the branch that stores
                                            // vertex 0 in Cpcx/Cpcy.
                                            test = 0;
                                            Ra = 0;
                                            cau = tr6.GetObject(offsetCurveRes.Value[0].ObjectId, OpenMode.ForRead) as Polyline;
                                            test = 0; Ra = 0;
                                            cau.UpgradeOpen();
                                            // The ring is recoloured to index 3, like the picked
                                            // polyline.
                                            cau.ColorIndex = 3;
                                            cau.DowngradeOpen();
                                            if ((offsetCurveRes.Status == PromptStatus.OK))
                                            {
                                                // The lead-in record is built before the ring's own
                                                // segments. It is a straight move from the picked
                                                // start point (sx/sy) to vertex 0 of the offset
                                                // ring. With direction 2, the record is written
                                                // pre-reversed, so the reverse below turns it back
                                                // into normal order at the end of the list.
                                                if (direction == 1)
                                                {
                                                    dim2.Add(cau.GetPoint3dAt(0).X.ToString("0.000"));
                                                    dim2.Add(cau.GetPoint3dAt(0).Y.ToString("0.000"));
                                                    dim2.Add(sx.ToString("0.000"));
                                                    dim2.Add(sy.ToString("0.000"));
                                                    dim2.Add("9999.999");
                                                    dim2.Add("9999.999");
                                                    dim2.Add("0.000");
                                                    dim2.Add("0.000");
                                                    dim2.Add("0.000");
                                                }
                                                else
                                                {
                                                    // These nine values are the direction 1 record laid out
                                                    // backwards. After dim2.Reverse() they read vertex 0
                                                    // X, Y, then sx, sy, then the 9999.999 pair, then
                                                    // zeros. The lead-in is then the last record, so the
                                                    // cut ends at the picked point.
                                                    dim2.Add("0.000");
                                                    dim2.Add("0.000");
                                                    dim2.Add("0.000");
                                                    dim2.Add("9999.999");
                                                    dim2.Add("9999.999");
                                                    dim2.Add(cau.GetPoint3dAt(0).Y.ToString("0.000"));
                                                    dim2.Add(cau.GetPoint3dAt(0).X.ToString("0.000"));
                                                    dim2.Add(sy.ToString("0.000"));
                                                    dim2.Add(sx.ToString("0.000"));
                                                }
                                                // The lead-in record is copied into dim1, and dim2
                                                // is emptied. The ring's segment records therefore
                                                // begin dim2 at field 0 and stay aligned in groups
                                                // of nine.
                                                dim1.AddRange(dim2);
                                                dim2.Clear();
                                                // Each vertex of the ring adds one nine-field record
                                                // to dim2, in vertex order. The record covers the
                                                // segment from that vertex to the next, or back to
                                                // vertex 0 for the last vertex. The per-vertex logic
                                                // matches the first scan of the picked polyline.
                                                for (int i = 0; i <= cau.NumberOfVertices - 1; i++)
                                                {
                                                    cau.GetSegmentType(i);
                                                    if (Ra != 0)
                                                    {
                                                        CircularArc3d CA1 = cau.GetArcSegmentAt(i);
                                                        cp = Polar2Points(new Point2d(CA1.Center.X, CA1.Center.Y), 0, 10);
                                                        Vector2d Ve1 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(cp);
                                                        // The previous iteration set Cbx/Cby to this vertex,
                                                        // so Ve2 points from the centre to vertex i, as in
                                                        // the other branch.
                                                        Vector2d Ve2 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(Cbx, Cby));
                                                        Vector2d Ve3 = Ve2;
                                                        // The last vertex's following point is vertex 0,
                                                        // taken from Cpcx/Cpcy.
                                                        if (i == cau.NumberOfVertices - 1)
                                                        {
                                                            Ve3 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(Cpcx, Cpcy));
                                                        }
                                                        else
                                                        {
                                                            Ve3 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(cau.GetPoint3dAt(i + 1).X, cau.GetPoint3dAt(i + 1).Y));
                                                        }
                                                        bx = Ve1.GetAngleTo(Ve2);
                                                        by = Ve1.GetAngleTo(Ve3);
                                                        // The full-turn adjustment compares the vertex's Y
                                                        // with the centre's Y; at or below it, bx becomes
                                                        // 6.28318 minus bx.
                                                        if ((Cby - CA1.Center.Y) <= 0)
                                                        {
                                                            bx = (6.28318 - bx);
                                                            by = (6.28318 - by);
                                                        }
                                                        if (((Cby - CA1.Center.Y) > 0) && bx > 3.14159)
                                                        {
                                                            bx = (6.28318 - bx);
                                                            by = (6.28318 - by);
                                                        }
                                                        Polar2Points(new Point2d(CA1.Center.X, CA1.Center.Y), bx + CA1.EndAngle, CA1.Radius);
                                                        // A radius of exactly 1 with a centre at 0,0 marks
                                                        // the vertex as a straight segment, which the depth
                                                        // loop recognises by the 9999.999 pair.
                                                        if (CA1.Radius == 1)
                                                        {
                                                            if ((CA1.Center.X == 0 && CA1.Center.Y == 0))
                                                            {
                                                                if (i == cau.NumberOfVertices - 1)
                                                                {
                                                                    dim2.Add(Cpcx.ToString("0.000"));
                                                                    dim2.Add(Cpcy.ToString("0.000"));
                                                                }
                                                                else
                                                                {
                                                                    dim2.Add(cau.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                    dim2.Add(cau.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                                }
                                                                dim2.Add(cau.GetPoint3dAt(i).X.ToString("0.000"));
                                                                dim2.Add(cau.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                dim2.Add("9999.999");
                                                                dim2.Add("9999.999");
                                                                // 0.001 in the last three fields flags the closing
                                                                // record from the last vertex back to vertex 0,
                                                                // which the depth loop sends to the compensation
                                                                // branches.
                                                                if (i == cau.NumberOfVertices - 1)
                                                                {
                                                                    dim2.Add("0.001");
                                                                    dim2.Add("0.001");
                                                                    dim2.Add("0.001");
                                                                }
                                                                else
                                                                {
                                                                    dim2.Add("0.000");
                                                                    dim2.Add("0.000");
                                                                    dim2.Add("0.000");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (i == cau.NumberOfVertices - 1)
                                                                {
                                                                    dim2.Add(Cpcx.ToString("0.000"));
                                                                    dim2.Add(Cpcy.ToString("0.000"));
                                                                }
                                                                else
                                                                {
                                                                    dim2.Add(cau.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                    dim2.Add(cau.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                                }
                                                                dim2.Add(cau.GetPoint3dAt(i).X.ToString("0.000"));
                                                                dim2.Add(cau.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                // For an arc, the centre, bx, radius and end angle
                                                                // are kept so the depth loop can write I/J and
                                                                // choose between G02 and G03.
                                                                dim2.Add(CA1.Center.X.ToString("0.000"));
                                                                dim2.Add(CA1.Center.Y.ToString("0.000"));
                                                                dim2.Add(bx.ToString("0.000"));
                                                                dim2.Add((CA1.Radius).ToString("0.000"));
                                                                dim2.Add((CA1.EndAngle).ToString("0.000"));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (i == cau.NumberOfVertices - 1)
                                                            {
                                                                dim2.Add(Cpcx.ToString("0.000"));
                                                                dim2.Add(Cpcy.ToString("0.000"));
                                                            }
                                                            else
                                                            {
                                                                dim2.Add(cau.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                dim2.Add(cau.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                            }
                                                            dim2.Add(cau.GetPoint3dAt(i).X.ToString("0.000"));
                                                            dim2.Add(cau.GetPoint3dAt(i).Y.ToString("0.000"));
                                                            dim2.Add(CA1.Center.X.ToString("0.000"));
                                                            dim2.Add(CA1.Center.Y.ToString("0.000"));
                                                            dim2.Add(bx.ToString("0.000"));
                                                            dim2.Add((CA1.Radius).ToString("0.000"));
                                                            dim2.Add((CA1.EndAngle).ToString("0.000"));
                                                        }
                                                        // sx/sy follow the vertex just recorded.
                                                        sx = cau.GetPoint3dAt(i).X;
                                                        sy = cau.GetPoint3dAt(i).Y;
                                                    }
                                                    else
                                                    {
                                                        // Only an iteration with Ra still 0 comes here,
                                                        // which is the ring's first vertex because Ra was
                                                        // cleared; it reads vertex i directly.
                                                        CircularArc3d CA1 = cau.GetArcSegmentAt(i);
                                                        cp = Polar2Points(new Point2d(CA1.Center.X, CA1.Center.Y), 0, 10);
                                                        Vector2d Ve1 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(cp);
                                                        Vector2d Ve2 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(cau.GetPoint3dAt(i).X, cau.GetPoint3dAt(i).Y));
                                                        Vector2d Ve3 = Ve2;
                                                        if (i == cau.NumberOfVertices - 1)
                                                        {
                                                            Ve3 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(Cpcx, Cpcy));
                                                        }
                                                        else
                                                        {
                                                            Ve3 = new Point2d(CA1.Center.X, CA1.Center.Y).GetVectorTo(new Point2d(cau.GetPoint3dAt(i + 1).X, cau.GetPoint3dAt(i + 1).Y));
                                                        }
                                                        bx = Ve1.GetAngleTo(Ve2);
                                                        by = Ve1.GetAngleTo(Ve3);
                                                        // The below-centre test here uses vertex i's own Y,
                                                        // since Cbx/Cby do not yet hold this vertex.
                                                        if ((cau.GetPoint3dAt(i).Y - CA1.Center.Y) <= 0)
                                                        {
                                                            bx = (6.28318 - bx);
                                                            by = (6.28318 - by);
                                                        }
                                                        if (((cau.GetPoint3dAt(i).Y - CA1.Center.Y) > 0) && bx > 3.14159)
                                                        {
                                                            bx = (6.28318 - bx);
                                                            by = (6.28318 - by);
                                                        }
                                                        Polar2Points(new Point2d(CA1.Center.X, CA1.Center.Y), bx + CA1.EndAngle, CA1.Radius);
                                                        if (CA1.Radius == 1)
                                                        {
                                                            if ((CA1.Center.X == 0 && CA1.Center.Y == 0))
                                                            {
                                                                if (i == cau.NumberOfVertices - 1)
                                                                {
                                                                    dim2.Add(Cpcx.ToString("0.000"));
                                                                    dim2.Add(Cpcy.ToString("0.000"));
                                                                }
                                                                else
                                                                {
                                                                    dim2.Add(cau.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                    dim2.Add(cau.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                                }
                                                                dim2.Add(cau.GetPoint3dAt(i).X.ToString("0.000"));
                                                                dim2.Add(cau.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                dim2.Add("9999.999");
                                                                dim2.Add("9999.999");
                                                                if (i == cau.NumberOfVertices - 1)
                                                                {
                                                                    dim2.Add("0.001");
                                                                    dim2.Add("0.001");
                                                                    dim2.Add("0.001");
                                                                }
                                                                else
                                                                {
                                                                    dim2.Add("0.000");
                                                                    dim2.Add("0.000");
                                                                    dim2.Add("0.000");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                if (i == cau.NumberOfVertices - 1)
                                                                {
                                                                    dim2.Add(Cpcx.ToString("0.000"));
                                                                    dim2.Add(Cpcy.ToString("0.000"));
                                                                }
                                                                else
                                                                {
                                                                    dim2.Add(cau.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                    dim2.Add(cau.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                                }
                                                                dim2.Add(cau.GetPoint3dAt(i).X.ToString("0.000"));
                                                                dim2.Add(cau.GetPoint3dAt(i).Y.ToString("0.000"));
                                                                dim2.Add(CA1.Center.X.ToString("0.000"));
                                                                dim2.Add(CA1.Center.Y.ToString("0.000"));
                                                                dim2.Add(bx.ToString("0.000"));
                                                                dim2.Add((CA1.Radius).ToString("0.000"));
                                                                dim2.Add((CA1.EndAngle).ToString("0.000"));
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (i == cau.NumberOfVertices - 1)
                                                            {
                                                                dim2.Add(Cpcx.ToString("0.000"));
                                                                dim2.Add(Cpcy.ToString("0.000"));
                                                            }
                                                            else
                                                            {
                                                                dim2.Add(cau.GetPoint3dAt(i + 1).X.ToString("0.000"));
                                                                dim2.Add(cau.GetPoint3dAt(i + 1).Y.ToString("0.000"));
                                                            }
                                                            dim2.Add(cau.GetPoint3dAt(i).X.ToString("0.000"));
                                                            dim2.Add(cau.GetPoint3dAt(i).Y.ToString("0.000"));
                                                            dim2.Add(CA1.Center.X.ToString("0.000"));
                                                            dim2.Add(CA1.Center.Y.ToString("0.000"));
                                                            dim2.Add(bx.ToString("0.000"));
                                                            dim2.Add((CA1.Radius).ToString("0.000"));
                                                            dim2.Add((CA1.EndAngle).ToString("0.000"));
                                                        }
                                                        // Vertex 0 is saved for the last vertex's closing
                                                        // record, and Ra = 1 sends the rest of the ring to
                                                        // the other branch.
                                                        Cpcx = cau.GetPoint3dAt(i).X;
                                                        Cpcy = cau.GetPoint3dAt(i).Y;
                                                        Ra = 1;
                                                    }
                                                    // Cbx/Cby hand the next vertex to the following
                                                    // iteration; on the last vertex the vertex itself is
                                                    // kept.
                                                    if (i == cau.NumberOfVertices - 1)
                                                    {
                                                        Cbx = cau.GetPoint3dAt(i).X;
                                                        Cby = cau.GetPoint3dAt(i).Y;
                                                    }
                                                    else
                                                    {
                                                        Cbx = cau.GetPoint3dAt(i + 1).X;
                                                        Cby = cau.GetPoint3dAt(i + 1).Y;
                                                    }
                                                    // When the scan ends, sx/sy are left at the ring's
                                                    // last vertex, and the next ring's lead-in record
                                                    // starts from there.
                                                    sx = cau.GetPoint3dAt(i).X;
                                                    sy = cau.GetPoint3dAt(i).Y;
                                                }
                                                test = 0;
                                            }
                                            if (direction == 2)
                                            {
                                                // When direction is 2, the whole flat list is reversed and
                                                // the polyline is cut from its far end. Each
                                                // nine-field record then reads backwards, and the
                                                // record order is reversed as well. The field switch
                                                // below undoes the field order per record, so x1/y5
                                                // still mean the segment start and x6/y2 the end.
                                                dim2.Reverse();
                                            }
                                            test = 0;
                                            Rb = 2;
                                            // Cbx/Cby are set to 999 before the passes. Inside the
                                            // depth loop they act as the swap buffer for direction
                                            // 2 and then hold each record's end point.
                                            Cbx = 999;
                                            Cby = 999;
                                            firstRecord = 0;
                                            // compFlag starts at 0 for each ring; the first pass's
                                            // plunge or first compensated move sets it.
                                            compFlag = 0;
                                            // Each ring is cut at every depth before the next ring
                                            // is offset, because the depth loop sits inside the
                                            // ring loop.
                                            Rt = startHeight;
                                            // clampDone is declared per ring, so each ring gets
                                            // its own single clamp to the end height.
                                            int clampDone = 0;
                                            // Worked example: start 0, end -5 and step -2 give
                                            // passes at 0, -2 and -4. The next value, -6, is
                                            // clamped to -5 for one more pass, and then -7 ends
                                            // the loop. With end -4, the passes are 0, -2 and -4,
                                            // and -6 is not clamped because the pass before it
                                            // already reached the end height. If the end height is
                                            // above the start height, no pass is written.
                                            for (; Rt >= endHeight;)
                                            {
                                                if (Rb == 2)
                                                {
                                                    test = 0;
                                                }
                                                if (Rb == 1 && test == 1)
                                                {
                                                    test = 2;
                                                }
                                                if (Rb == 1 && test == 3)
                                                {
                                                    test = 2;
                                                }
                                                firstRecord = 0;
                                                // The list is read as flat nine-field records, and
                                                // fieldNo counts the position inside the current
                                                // record. With direction 1 a record is end X, end Y, start
                                                // X, start Y, centre X, centre Y, angle, radius, end
                                                // angle. With direction 2 the same record arrives reversed.
                                                // For example, for the record [a,b,c,d,e,f,g,h,i],
                                                // field 0 receives i into x21 and field 8 receives a
                                                // into x6. Both directions therefore leave the same
                                                // meaning in each variable.
                                                foreach (string item in dim2)
                                                {
                                                    if (fieldNo == 0)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            x6 = Double.Parse(item);
                                                        }
                                                        else
                                                        {
                                                            x21 = Double.Parse(item);
                                                        }
                                                        fieldNo = 1;
                                                        continue;
                                                    }
                                                    if (fieldNo == 1)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            y2 = Double.Parse(item);
                                                        }
                                                        else
                                                        {
                                                            row6 = Double.Parse(item);
                                                        }
                                                        fieldNo = 2;
                                                        continue;
                                                    }
                                                    if (fieldNo == 2)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            x1 = Double.Parse(item);
                                                        }
                                                        else
                                                        {
                                                            x5 = Double.Parse(item);
                                                        }
                                                        fieldNo = 3;
                                                        continue;
                                                    }
                                                    if (fieldNo == 3)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            y5 = Double.Parse(item);
                                                        }
                                                        else
                                                        {
                                                            y4 = Double.Parse(item);
                                                        }
                                                        fieldNo = 4;
                                                        continue;
                                                    }
                                                    if (fieldNo == 4)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            x3 = Double.Parse(item);
                                                        }
                                                        else
                                                        {
                                                            // x3 takes field 4 in both directions because the
                                                            // centre X sits in the middle of the record, where
                                                            // reversing leaves it in place.
                                                            x3 = Double.Parse(item);
                                                        }
                                                        fieldNo = 5;
                                                        continue;
                                                    }
                                                    if (fieldNo == 5)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            y4 = Double.Parse(item);
                                                        }
                                                        else
                                                        {
                                                            y5 = Double.Parse(item);
                                                        }
                                                        fieldNo = 6;
                                                        continue;
                                                    }
                                                    if (fieldNo == 6)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            x5 = Double.Parse(item);
                                                        }
                                                        else
                                                        {
                                                            x1 = Double.Parse(item);
                                                        }
                                                        fieldNo = 7;
                                                        continue;
                                                    }
                                                    if (fieldNo == 7)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            row6 = Double.Parse(item);
                                                        }
                                                        else
                                                        {
                                                            y2 = Double.Parse(item);
                                                        }
                                                        fieldNo = 8;
                                                        continue;
                                                    }
                                                    if (fieldNo == 8)
                                                    {
                                                        if (direction == 1)
                                                        {
                                                            x21 = Double.Parse(item);
                                                        }
                                                        else
                                                        {
                                                            x6 = Double.Parse(item);
                                                        }
                                                        fieldNo = 0;
                                                        // firstRecord is 0 only for the first record of each depth
                                                        // pass. Only that record writes the rapid to the
                                                        // picked start point, the approach 5 above the start
                                                        // height, and the plunge to the current depth Rt.
                                                        if (firstRecord == 0)
                                                        {
                                                            ed.WriteMessage("\n" + "NCデータ作成中です。お待ちください。");
                                                            // In direction 1, a pass starts with a rapid to the
                                                            // picked start point, an approach to 5 above the
                                                            // start height and a feed plunge to Rt. A
                                                            // compensated G01 then moves to the first record's
                                                            // start point, vertex 0 of the ring.
                                                            if (direction == 1)
                                                            {
                                                                // This line has no motion word, so it runs under the
                                                                // modal G00 left by the header or by the retract at
                                                                // the end of the previous pass. For example, a start
                                                                // point at 105,60 with the origin at 100,50 writes
                                                                // X5.000Y10.000.
                                                                sw1.WriteLine("X{0:0.000}Y{1:0.000}", (startPickX - st_Pos.X), (startPickY - st_Pos.Y));
                                                                if (testData11 == 0)
                                                                {
                                                                    sw1.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                                    // The plunge to the current depth is a feed move, so
                                                                    // it runs at the F rate from the header.
                                                                    sw1.WriteLine("G01Z{0:0.000}", (Rt));
                                                                    // Compensation is switched on during the first feed
                                                                    // move in the plane. compFlag = 1 keeps later
                                                                    // straight moves from repeating the code.
                                                                    sw1.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (x1 - st_Pos.X), (y5 - st_Pos.Y));
                                                                    compFlag = 1;
                                                                }
                                                                if (testData11 == 1)
                                                                {
                                                                    sw1.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                                    sw1.WriteLine("G01Z{0:0.000}", (Rt));
                                                                    // D1 names the offset register that G41 and G42 use
                                                                    // for the tool radius.
                                                                    sw1.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (x1 - st_Pos.X), (y5 - st_Pos.Y));
                                                                    compFlag = 1;
                                                                }
                                                                if (testData11 == 2)
                                                                {
                                                                    sw1.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                                    sw1.WriteLine("G01Z{0:0.000}", (Rt));
                                                                    sw1.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (x1 - st_Pos.X), (y5 - st_Pos.Y));
                                                                    compFlag = 1;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // In direction 2, the pass writes the same rapid,
                                                                // approach and plunge but no XY feed move. compFlag
                                                                // stays 0, so the first straight move that reaches a
                                                                // compensation branch carries the G40/G41/G42 code.
                                                                sw1.WriteLine("X{0:0.000}Y{1:0.000}", (startPickX - st_Pos.X), (startPickY - st_Pos.Y));
                                                                if (testData11 == 0)
                                                                {
                                                                    sw1.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                                    sw1.WriteLine("G01Z{0:0.000}", (Rt));
                                                                }
                                                                if (testData11 == 1)
                                                                {
                                                                    sw1.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                                    sw1.WriteLine("G01Z{0:0.000}", (Rt));
                                                                }
                                                                if (testData11 == 2)
                                                                {
                                                                    sw1.WriteLine("Z{0:0.000}", (startHeight + 5));
                                                                    sw1.WriteLine("G01Z{0:0.000}", (Rt));
                                                                }
                                                                compFlag = 0;
                                                            }
                                                            // test = 1 marks that this pass's opening lines have
                                                            // been written.
                                                            test = 1;
                                                        }
                                                        firstRecord = 1;
                                                        if (Rb == 1 && test == 2)
                                                        {                                                   
                                                            if (compFlag == 0)
                                                            {
                                                                test = 3;
                                                            }
                                                        }
                                                        // In direction 2 the start and end points are
                                                        // exchanged, with Cbx/Cby as temporary storage, so
                                                        // x1/y5 is where the tool is and x6/y2 is where it
                                                        // goes when the ring is cut backwards. In direction
                                                        // 1 only Cbx/Cby are set to the end point.
                                                        if (direction == 2)
                                                        {
                                                            Cbx = x1;
                                                            Cby = y5;
                                                            x1 = x6;
                                                            y5 = y2;
                                                            x6 = Cbx;
                                                            y2 = Cby;
                                                        }
                                                        else
                                                        {
                                                            Cbx = x6;
                                                            Cby = y2;
                                                        }
                                                        // Both centre fields at 9999.999 mean a straight
                                                        // record; any other value means an arc.
                                                        if (x3 == 9999.999 && y4 == 9999.999)
                                                        {
                                                            // All three tail fields at 0.001 mark the closing
                                                            // record; only this record goes through the branches
                                                            // that insert a compensation code.
                                                            if (x5 == 0.001 && row6 == 0.001 && x21 == 0.001)
                                                            {
                                                                if (direction == 1)
                                                                {
                                                                    // In direction 1, the closing record writes a move
                                                                    // only when Rb is 1 and its end point is not the
                                                                    // drawing origin.
                                                                    if ((x6 != 0 || y2 != 0) && Rb == 1)
                                                                    {
                                                                        if (compFlag == 1)
                                                                        {
                                                                            // Once compensation is active, the move is written
                                                                            // as plain G01 to the end point, relative to the
                                                                            // origin.
                                                                            sw1.WriteLine("G01X{0:0.000}Y{1:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                        }
                                                                        else
                                                                        {
                                                                            if (testData11 == 0)
                                                                            {
                                                                                sw1.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                            }
                                                                            if (testData11 == 1)
                                                                            {
                                                                                sw1.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                            }
                                                                            if (testData11 == 2)
                                                                            {
                                                                                sw1.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                            }
                                                                            compFlag = 1;
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // In direction 2, the closing record moves to the
                                                                    // end point x6/y2 when that point is exactly 0,0 or
                                                                    // when Rb is 2, and to the start point x1/y5
                                                                    // otherwise. Whichever line is written carries the
                                                                    // compensation code if compFlag is still 0.
                                                                    if (x6 == 0 && y2 == 0)
                                                                    {
                                                                        if (compFlag == 1)
                                                                        {
                                                                            sw1.WriteLine("G01X{0:0.000}Y{1:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                        }
                                                                        else
                                                                        {
                                                                            if (testData11 == 0)
                                                                            {
                                                                                sw1.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                            }
                                                                            if (testData11 == 1)
                                                                            {
                                                                                sw1.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                            }
                                                                            if (testData11 == 2)
                                                                            {
                                                                                sw1.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                            }
                                                                            compFlag = 1;
                                                                        }
                                                                    }
                                                                    else if (Rb == 2)
                                                                    {
                                                                        if (compFlag == 1)
                                                                        {
                                                                            sw1.WriteLine("G01X{0:0.000}Y{1:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                        }
                                                                        else
                                                                        {
                                                                            if (testData11 == 0)
                                                                            {
                                                                                sw1.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                            }
                                                                            if (testData11 == 1)
                                                                            {
                                                                                sw1.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                            }
                                                                            if (testData11 == 2)
                                                                            {
                                                                                sw1.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                                            }
                                                                            compFlag = 1;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        if (compFlag == 1)
                                                                        {
                                                                            sw1.WriteLine("G01X{0:0.000}Y{1:0.000}", (x1 - st_Pos.X), (y5 - st_Pos.Y));
                                                                        }
                                                                        else
                                                                        {
                                                                            if (testData11 == 0)
                                                                            {
                                                                                sw1.WriteLine("G40G01X{0:0.000}Y{1:0.000}", (x1 - st_Pos.X), (y5 - st_Pos.Y));
                                                                            }
                                                                            if (testData11 == 1)
                                                                            {
                                                                                sw1.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", (x1 - st_Pos.X), (y5 - st_Pos.Y));
                                                                            }
                                                                            if (testData11 == 2)
                                                                            {
                                                                                sw1.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", (x1 - st_Pos.X), (y5 - st_Pos.Y));
                                                                            }
                                                                            compFlag = 1;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // An ordinary straight record becomes one G01 to its
                                                                // end point, relative to the origin.
                                                                sw1.WriteLine("G01X{0:0.000}Y{1:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y));
                                                            }
                                                            Cbx = x6;
                                                            Cby = y2;
                                                        }
                                                        else
                                                        {
                                                            // For an arc, Polar2Points is called on the centre
                                                            // with radius row6 and the angle x5 plus or minus
                                                            // x21. The returned point is compared with the arc's
                                                            // end (direction 1) or start (direction 2) to choose
                                                            // the arc direction.
                                                            Point2d ppp = Polar2Points(new Point2d(x3, y4), x5 + x21, row6);
                                                            Point2d ppp1 = Polar2Points(new Point2d(x3, y4), x5 - x21, row6);
                                                            if (direction == 1)
                                                            {
                                                                // When the end point lies within 0.1 of ppp in both
                                                                // X and Y, the arc is written as G03; otherwise it
                                                                // is written as G02. The 0.1 window is far wider
                                                                // than the 0.0005 rounding of the stored
                                                                // three-decimal fields.
                                                                if ((x6 > ppp.X - 0.1 && x6 < ppp.X + 0.1) && (y2 > ppp.Y - 0.1 && y2 < ppp.Y + 0.1))
                                                                {
                                                                    sw1.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y), (x3 - x1), (y4 - y5));
                                                                    Cbx = x6;
                                                                    Cby = y2;
                                                                }
                                                                else
                                                                {
                                                                    sw1.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y), (x3 - x1), (y4 - y5));
                                                                    Cbx = x6;
                                                                    Cby = y2;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // In direction 2 the test uses ppp1, at the angle x5
                                                                // minus x21, and compares it with the travel start
                                                                // x1/y5. The written end point and I/J still follow
                                                                // the swapped start and end.
                                                                if ((x1 > ppp1.X - 0.1 && x1 < ppp1.X + 0.1) && (y5 > ppp1.Y - 0.1 && y5 < ppp1.Y + 0.1))
                                                                {
                                                                    sw1.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y), (x3 - x1), (y4 - y5));
                                                                    Cbx = x6;
                                                                    Cby = y2;
                                                                }
                                                                else
                                                                {
                                                                    sw1.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", (x6 - st_Pos.X), (y2 - st_Pos.Y), (x3 - x1), (y4 - y5));
                                                                    Cbx = x6;
                                                                    Cby = y2;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                // The depth moves by the negative step after each
                                                // full pass around the ring.
                                                Rt = Rt + depthStep;
                                                // clampDone makes the clamp to the end height happen only
                                                // once. Without it, the clamped value would be
                                                // clamped again on every pass and the loop would
                                                // never end.
                                                if (endHeight > Rt && clampDone == 0 && Rt - depthStep > endHeight) { Rt = endHeight; clampDone = 1; }
                                                // After each pass, G40 cancels compensation and G00
                                                // lifts the tool to the rapid height, so the next
                                                // pass or ring starts clear of the work with G00
                                                // active.
                                                sw1.WriteLine("G40");
                                                sw1.WriteLine("G00Z{0, 0:F3}", rapidHeight);                                                                              
                                            }
                                            // dim2 is emptied once all depths of the ring are
                                            // written, so the next ring starts its records at
                                            // field 0.
                                            dim2.Clear();
                                        }
                                        finally
                                        {
                                            // Disposing tr6 ends the ring's transaction even when
                                            // an exception leaves the depth loop early.
                                            tr6.Dispose();
                                        }
                                        // The next ring's offset distance is one spacing smaller
                                        // than this one.
                                        offsetDist = offsetDist - offsetPitch;
                                        // zeroPass allows the 0.0001 substitution only once per
                                        // polyline, which keeps the loop finite. The offset
                                        // spacing is refused unless positive, so offsetDist drops.
                                        if (offsetDist <= 0 && zeroPass == 0) { offsetDist = 0.0001; zeroPass = 1; }
                                    }
                                }
                                finally
                                {
                                    // Disposing tr1 closes the polyline's transaction on every
                                    // exit path from the try block.
                                    tr1.Dispose();
                                }
                                // zeroPass is cleared so the next polyline can use the 0.0001
                                // final ring again.
                                zeroPass = 0;
                                // The next pick decides the loop. Another LWPOLYLINE repeats the
                                // whole per-polyline sequence with the same open NC file; anything
                                // else, or ending the pick, falls through to the trailer.
                                polylinePick = new classGetEnt("\nポリラインを選択:");
                            }
                            while (polylinePick.GetEnt.Status == PromptStatus.OK && polylinePick.GetEnt.ObjectId.ObjectClass.DxfName == "LWPOLYLINE");
                            // The trailer stops the spindle with M05, turns coolant off with M09,
                            // ends the program with M30 and closes it with %. It is written once,
                            // after the last polyline.
                            sw1.WriteLine("M05");
                            sw1.WriteLine("M09");
                            sw1.WriteLine("M30");
                            sw1.WriteLine("%");
                            // Close flushes the NC file; the using block would also dispose it on
                            // an early return.
                            sw1.Close();
                        }
                    }
                }
                // U undoes the most recent command run in the drawing. It runs on every path that
                // reaches this point, including a cancelled file prompt or dialog.
                using (ResultBuffer rb = new ResultBuffer(new TypedValue((int)LispDataType.Text, "U")))
                {
                    acedCmd(rb.ResbufObject);
                }
                ed.WriteMessage("\n" + "　");
                ed.WriteMessage("\n" + "　");
                // The run ends by printing the command name and a closing message in the command
                // line.
                ed.WriteMessage("\n" + "NC-POK1");
                ed.WriteMessage("\n" + "終了します");
            }
            else
            {
                // Reached only when the year and month test does not pass; nothing else in the
                // command runs.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
            }
        }

    }
}
