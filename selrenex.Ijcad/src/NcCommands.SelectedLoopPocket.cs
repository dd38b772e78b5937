/*
 * Turns LWPOLYLINE loops picked in the drawing into one NC program that cuts each loop's toolpath
 * polylines at successive depths. Prompts gather the origin, feed, speed, heights, depth step,
 * coordinate-system point, offset spacing and compensation. Form5 shows them, and the strings it
 * holds afterwards are parsed, checked and saved to a .txt settings file. For each loop the user
 * picks an approach point, a direction and a start point. The loop is then offset toward that
 * point, and the picked toolpath polylines are flattened into nine-string records. Each depth pass
 * replays the records as G00 to G03 blocks, with WriteLinearMove adding G40, G41 or G42.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.Geometry;
using Itjp.Ijcad.EditorInput;
using selrenex;
namespace selrenex;

public partial class NcCommands : Form1
{
    /// <summary>
    /// Runs the whole NC-POK2 command in one method. A prompt that is cancelled or out of range
    /// returns at once, most after printing the status, so nothing after it runs. The locals below
    /// carry state between steps and loops. aa and bb hold vertex 0 of the polyline being
    /// flattened, and cc and dd the vertex the next step starts from. tt and uu hold where the next
    /// header record starts, cc1 the cutting direction, and ss1 whether vertex 0 of a walk has been
    /// handled. field holds the position inside the nine-string record being parsed.
    /// </summary>
    [Itjp.Ijcad.Runtime.CommandMethod("NC-POK2")]
    public void GenerateSelectedLoopPocket()
    {
        // The prompt answers are copied into frm's testData1 to testData10 strings before it is
        // shown. After OK those same strings are parsed, so whatever they hold when the dialog
        // closes is what the settings file and the NC file use.
        Form5 frm = new Form5();
        // Shown only when the chosen NC file already exists. Its testData111 gets that file name
        // first, and a Cancel from it ends the command before any file is written.
        Form6 overwriteDialog = new Form6();
        // Distance from the picked start point to the nearest POINT that _measure left on the
        // loop. It starts at 0 and keeps its value from one loop to the next. That carried value
        // decides the first offset when no POINT is found.
        double nearestDistance = 0;
        double aa = 0;
        double bb = 0;
        double cc = 0;
        double dd = 0;
        double offsetDistance;
        // Z of the depth pass being written; it starts at startHeight and moves by depthStep after
        // each pass.
        double passDepth = 0;
        double tt = 0;
        double uu = 0;
        double vv = 0;
        double ww = 0;
        double zz = 0;
        double dist = 0;
        double endX = 0;
        double endY = 0;
        double startX = 0;
        double startY = 0;
        double centerX = 0;
        double centerY = 0;
        double arcAngle = 0;
        double arcRadius = 0;
        double arcEnd = 0;
        // Position, 0 to 8, inside the nine-string record being parsed. It is never reset between
        // passes. Every record list holds whole nine-string records, so field is back at 0 after
        // each full pass.
        int field = 0;
        int oo1 = 0;
        int ss1 = 0;
        int cc1 = 0;
        int zr = 0;
        // Becomes 1 once the program header is written, so loops added later to the same file only
        // add cutting blocks.
        int headerWritten = 0;
        // Set to 1 when passDepth is clamped to endHeight, so each loop gets at most one clamped
        // bottom pass; it is reset before the passes of every loop.
        int lastPass = 0;
        // dumyx, dumyy and dumyz keep the origin picked first. Every X and Y written to the NC
        // file has dumyx and dumyy subtracted, so output coordinates are relative to that origin.
        // dumyz only serves as the Z of the rubber-band base point.
        double dumyx;
        double dumyy;
        double dumyz;
        Document doc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database acCurDb = doc.Database;
        Editor ed = doc.Editor;
        PromptEntityResult per;
        PromptEntityResult per2;

        // The NC file name with .txt appended, so a chosen part.nc gives part.nc.txt; the settings
        // summary is written there.
        string settingsFileName;
        // acPoly2 is the loop itself, read for its first two vertices and the A and B labels.
        // acPoly3 is each toolpath polyline picked afterwards and flattened into records.
        Polyline acPoly2;
        Polyline acPoly3;
        // m_strToolpath builds the record list for one loop: for each toolpath polyline, a header
        // record followed by that polyline's segment records. m_strToolpath2 first holds one
        // polyline's segments so they can be reversed on their own. It then holds the copy of the
        // whole list that every depth pass replays.
        List<string> m_strToolpath = new System.Collections.Generic.List<string>();
        List<string> m_strToolpath2 = new List<string>();

        // envP becomes 1 only when the current year and month equal one of the two pairs tested
        // below. In every other month the command body is skipped and only the message box in the
        // last else branch is shown.
        System.DateTime today = System.DateTime.Now;
        int NowYear = today.Year;
        int NowMonth = today.Month;
        int envP = 0;
        if (NowYear == 2025 && NowMonth == 1 && envP == 0)
        {
            envP = 1;
        }
        if (NowYear == 2025 && NowMonth == 2 && envP == 0)
        {
            envP = 1;
        }
        if (envP == 1)
        {
            // The origin pick and its label run in their own transaction, which is committed only
            // after a successful pick. A cancelled pick prints its status and returns before
            // anything else happens.
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                ed.WriteMessage("\nループ形状の選択堀込加工プログラム");
                PromptPointOptions ppr = new PromptPointOptions("\n原点ポイント: ");
                PromptPointResult ppo = ed.GetPoint(ppr);
                if (ppo.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", ppo.Value.X, ppo.Value.Y, ppo.Value.Z);

                    // Create a Result buffer for the command
                    using (ResultBuffer rb = new ResultBuffer())
                    {
                        // Makes sure Osnap is off
                        rb.Add(new TypedValue((int)LispDataType.Text, ("osnap")));
                        rb.Add(new TypedValue((int)LispDataType.Text, ("none")));
                        // After osnap is set to none, a text command writes the label O at the
                        // origin, with height 5 and rotation 0, as the later note on these two
                        // values says. Turning osnap off first keeps the point tokens sent here
                        // and later from snapping to nearby geometry.
                        rb.Add(new TypedValue((int)LispDataType.Text, ("text")));
                        rb.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ppo.Value.X, ppo.Value.Y)));
                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                        rb.Add(new TypedValue((int)LispDataType.Double, 0));
                        rb.Add(new TypedValue((int)LispDataType.Text, ("O")));
                        // Send the values to the editor.
                        acedCmd(rb.ResbufObject);
                    }

                    // The origin is copied into plain doubles because ppo goes out of scope with
                    // this block; the coordinate-system point picked later is measured from it.
                    dumyx = ppo.Value.X;
                    dumyy = ppo.Value.Y;
                    dumyz = ppo.Value.Z;

                    tr.Commit();
                }
                else
                {
                    ed.WriteMessage("\nステータス {0}", ppo.Status);
                    return;
                }
            }

            try
            {
                // Every POINT entity in the drawing is erased and committed before work starts,
                // including any the drawing already held. This way the later SelectAll for POINT
                // finds only what _measure puts on the loop.
                TypedValue[] flt = { new TypedValue((int)DxfCode.Start, "POINT") };
                SelectionFilter Point_sf = new SelectionFilter(flt);
                PromptSelectionResult psr = ed.SelectAll(Point_sf);
                PromptSelectionResult psr2;
                if (psr.Status == PromptStatus.OK)
                {
                    ObjectIdCollection idc = new ObjectIdCollection(psr.Value.GetObjectIds());
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId id in idc)
                        {
                            using (Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity)
                            {
                                Point3dCollection grips = new Point3dCollection();
                                ent.GetStretchPoints(grips);
                                DBObject obj = tr.GetObject(id, OpenMode.ForWrite);
                                obj.Erase();
                            }
                        }
                        // 変更を保存
                        tr.Commit();
                    }
                }
                psr2 = ed.SelectImplied();
                PromptFileNameResult pfr;
                // The chosen name is the NC file itself; the settings file uses the same name with
                // .txt added.
                pfr = ed.GetFileNameForOpen("NCデータ作成ファイルを記入");
                ed.WriteMessage("\nﾌｧｲﾙ名： {0}", pfr.StringResult);
                overwriteDialog.testData111 = pfr.StringResult;
                // If the name already exists the overwrite dialog opens, and only Cancel stops the
                // command. Any other result continues, and the StreamWriter opened later replaces
                // the file's contents rather than appending.
                if (System.IO.File.Exists(pfr.StringResult) == true)
                {
                    //上書きウィンドへ飛びます。
                    if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
                    {
                        ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                        return;
                    }
                }
                // If the file prompt did not return OK, the try block ends here and the closing
                // messages at the end are still printed.
                if (pfr.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\n結果は {0} です", pfr.StringResult);
                    settingsFileName = pfr.StringResult + ".txt";

                    // Feed rate and spindle speed are asked as integers and stored with three
                    // decimals, so 800 becomes "800.000". After the dialog they are parsed as
                    // doubles. The header prints them with {0:0}, which rounds to a whole number.
                    PromptIntegerOptions pio = new PromptIntegerOptions("\n工具送り速度は:");

                    PromptIntegerResult pir = ed.GetInteger(pio);
                    if (pir.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", pir.Value);
                        frm.testData1 = pir.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pir.Status);
                        return;
                    }

                    pio = new PromptIntegerOptions("\n工具回転数は:");

                    pir = ed.GetInteger(pio);
                    if (pir.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", pir.Value);
                        frm.testData2 = pir.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pir.Status);
                        return;
                    }

                    // pdrRapid is kept apart from pdr because its value is echoed later as the Z
                    // of the coordinate-system point. The start height, end height and step
                    // prompts all reuse pdr.
                    PromptDoubleOptions pdo = new PromptDoubleOptions("\n早送り高さは:");

                    PromptDoubleResult pdrRapid = ed.GetDouble(pdo);
                    if (pdrRapid.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", pdrRapid.Value);
                        frm.testData3 = pdrRapid.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pdrRapid.Status);
                        return;
                    }

                    pdo = new PromptDoubleOptions("\n加工開始高さは:");

                    PromptDoubleResult pdr = ed.GetDouble(pdo);
                    if (pdr.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", pdr.Value);
                        frm.testData4 = pdr.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pdr.Status);
                        return;
                    }

                    pdo = new PromptDoubleOptions("\n加工終了高さは:");

                    pdr = ed.GetDouble(pdo);
                    if (pdr.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", pdr.Value);
                        frm.testData5 = pdr.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pdr.Status);
                        return;
                    }

                    // The step is stored as typed, and its sign is checked only after the dialog.
                    // There, 0 or a positive step ends the command before any file is written.
                    pdo = new PromptDoubleOptions("\n加工ｽﾃｯﾌﾟは:");

                    pdr = ed.GetDouble(pdo);
                    if (pdr.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n結果は {0} です", pdr.Value);
                        frm.testData6 = pdr.Value.ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pdr.Status);
                        return;
                    }

                    // The coordinate-system point is picked with a dashed rubber band from the
                    // origin. Its offsets from the origin go to testData7 and testData8, to the
                    // settings file, and to the G92 and first G00 lines of the header. For
                    // example, origin (100, 50) and a pick at (110, 45) give "10.000" and
                    // "-5.000".
                    PromptPointOptions ppr = new PromptPointOptions("\n座標系設定ポイント: ");
                    ppr.BasePoint = new Point3d(dumyx, dumyy, dumyz);
                    ppr.UseBasePoint = true;
                    ppr.UseDashedLine = true;
                    PromptPointResult ppo = ed.GetPoint(ppr);
                    if (ppo.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", ppo.Value.X, ppo.Value.Y, pdrRapid.Value);
                        frm.testData7 = (ppo.Value.X - dumyx).ToString("0.000");
                        frm.testData8 = (ppo.Value.Y - dumyy).ToString("0.000");
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", ppo.Status);
                        return;
                    }

                    // The offset spacing is used twice: as the segment length for _measure along
                    // the loop, and as the step between successive offsets toward the start point.
                    PromptDoubleOptions pdoo = new PromptDoubleOptions("\nｵﾌｾｯﾄ間隔は:");

                    PromptDoubleResult pdrr = ed.GetDouble(pdoo);
                    if (pdrr.Status == PromptStatus.OK)
                    {
                        frm.testData9 = pdrr.Value.ToString("0.000");
                        ed.WriteMessage("\n結果は {0} です", pdrr.Value);
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pdrr.Status);
                        return;
                    }

                    //右補正と左補正のどちらを選択しますか
                    PromptDoubleOptions pdu = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");

                    PromptDoubleResult pdd = ed.GetDouble(pdu);
                    if (pdd.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\n工具径補正は{0}", pdd.Value);
                        frm.testData10 = pdd.Value.ToString();
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pdd.Status);
                        return;
                    }
                    // The comparison is on doubles, so 1.5 or -1 end the command here. 0, 1 and 2
                    // pass, and their ToString forms "0", "1" and "2" are what int.Parse reads
                    // after the dialog.
                    if (pdd.Value != 0 && pdd.Value != 1 && pdd.Value != 2)
                    {
                        ed.WriteMessage("\n入力値が範囲外です、中断します");
                        return;
                    }
                    // Only OK continues; any other result skips to the closing messages. The
                    // testData strings are parsed with the current culture, the same one ToString
                    // used to write them. A value the dialog leaves non-numeric makes Parse throw
                    // out of the command.
                    if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(frm) == System.Windows.Forms.DialogResult.OK)
                    {
                        double feedRate = Double.Parse(frm.testData1);
                        double spindleSpeed = Double.Parse(frm.testData2);
                        double rapidHeight = Double.Parse(frm.testData3);
                        double startHeight = Double.Parse(frm.testData4);
                        double endHeight = Double.Parse(frm.testData5);
                        double depthStep = Double.Parse(frm.testData6);
                        double offsetSpacing = Double.Parse(frm.testData9);
                        double EE = Double.Parse(frm.testData7);
                        double GG = Double.Parse(frm.testData8);
                        // HH reads the same field as rapidHeight, the rapid height.
                        double HH = Double.Parse(frm.testData3);
                        int DDD = int.Parse(frm.testData10);
                        // Passes go downward from startHeight toward endHeight, so depthStep must
                        // be negative. offsetSpacing must be positive for the offset loop below to
                        // shrink toward zero and end. Both checks return before either file is
                        // opened.
                        if (depthStep >= 0)
                        {
                            ed.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します");
                            return;
                        }
                        if (offsetSpacing <= 0)
                        {
                            ed.WriteMessage("\nｵﾌｾｯﾄ間隔はプラスの値を入力してください、中断します");
                            return;
                        }
                        // The settings file is written once per command, before the loop is
                        // picked, as name=value lines with blank lines between groups. Coordinate
                        // offsets and offset spacing use three decimals; the other numbers use the
                        // default ToString.
                        StreamWriter settingsWriter = new StreamWriter(settingsFileName);
                        settingsWriter.WriteLine("NCﾃﾞｰﾀ名=" + pfr.StringResult);
                        settingsWriter.WriteLine("");
                        settingsWriter.WriteLine("工具送り速度=" + feedRate.ToString());
                        settingsWriter.WriteLine("工具回転数=" + spindleSpeed.ToString());
                        settingsWriter.WriteLine("早送り高さ=" + rapidHeight.ToString());
                        settingsWriter.WriteLine("加工開始高さ=" + startHeight.ToString());
                        settingsWriter.WriteLine("加工終了高さ=" + endHeight.ToString());
                        settingsWriter.WriteLine("加工ｽﾃｯﾌﾟ=" + depthStep.ToString());
                        settingsWriter.WriteLine("");
                        settingsWriter.WriteLine("座標系設定 X=" + (ppo.Value.X - dumyx).ToString("0.000"));
                        settingsWriter.WriteLine("座標系設定 Y=" + (ppo.Value.Y - dumyy).ToString("0.000"));
                        settingsWriter.WriteLine("ｵﾌｾｯﾄ間隔=" + offsetSpacing.ToString("0.000"));
                        settingsWriter.WriteLine("");
                        // For DDD of 0, 1 or 2, exactly one compensation line is written, naming
                        // G40, G41 or G42.
                        if (DDD == 0)
                        {
                            settingsWriter.WriteLine("工具径補正　G40");
                        }
                        if (DDD == 1)
                        {
                            settingsWriter.WriteLine("工具径補正　G41");
                        }
                        if (DDD == 2)
                        {
                            settingsWriter.WriteLine("工具径補正　G42");
                        }
                        settingsWriter.WriteLine("");
                        settingsWriter.Close();
                        // The first loop must be an LWPOLYLINE. A cancelled pick or any other
                        // entity type returns before the NC file is opened, so an existing file
                        // with that name is left untouched.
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
                        // The NC file stays open across all loops, so every loop picked at the
                        // bottom of the outer while lands in one program with one header and one
                        // footer. A return inside the loop still closes the file through this
                        // using, but without the footer lines.
                        using (StreamWriter ncWriter = new StreamWriter(pfr.StringResult))
                        {
                            // The outer loop runs once per picked loop. It ends when the pick at
                            // the bottom of the loop is not a LWPOLYLINE or is ended by Enter/Esc.
                            while (per.Status == PromptStatus.OK && per.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                            {
                                Vector2d vec1;
                                Vector2d vec2;
                                Vector2d vecM;
                                Point2d ptArc;
                                double angle1;
                                double angle2;
                                double dCenterX;
                                double dCenterY;
                                PromptPointResult pprr;
                                // trz1 covers the approach pick, the temporary drawing commands
                                // and the read of the loop. A cancelled approach pick returns
                                // without a message.
                                using (Transaction trz1 = doc.TransactionManager.StartTransaction())
                                {
                                    pprr = ed.GetPoint("\nアプローチポイントは：");
                                    if (pprr.Status != PromptStatus.OK)
                                    {
                                        return;
                                    }

                                    using (ResultBuffer rb = new ResultBuffer())
                                    {
                                        //図面制御のﾃﾞｰﾀ
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("_view")));
                                        // The tokens set a top view, draw a circle of radius 0.04
                                        // at the approach point, and zoom to that last object.
                                        // They then run trim with the circle as the edge and the
                                        // approach point as the pick, and zoom back to the
                                        // previous view. The empty strings finish the object
                                        // selections that zoom and trim ask for.
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("_top")));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("circle")));
                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(pprr.Value.X, pprr.Value.Y, pprr.Value.Z)));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 0.04));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("zoom")));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("O")));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("L")));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("")));

                                        rb.Add(new TypedValue((int)LispDataType.Text, ("trim")));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("L")));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("")));
                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(pprr.Value.X, pprr.Value.Y, pprr.Value.Z)));

                                        rb.Add(new TypedValue((int)LispDataType.Text, ("")));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("zoom")));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("P")));

                                        // Send the values to the editor.
                                        acedCmd(rb.ResbufObject);
                                    }

                                    // per2 holds the loop pick for this iteration; _measure and
                                    // _offset below take the loop's ObjectId from it.
                                    per2 = per;
                                    acPoly2 = trz1.GetObject(per2.ObjectId, OpenMode.ForRead) as Polyline;

                                    // oo1 makes the walk read the label points only once, at
                                    // vertex 0. tt and uu get vertex 0, vv and ww get vertex 1,
                                    // and zz gets the Z of vertex 0. Because vertex 1 is read, the
                                    // loop needs at least two vertices.
                                    oo1 = 0;
                                    if (acPoly2 != null)
                                    {
                                        // This walk builds records into m_strToolpath the same way
                                        // as the toolpath walk further down. That list is cleared
                                        // when the toolpath transaction starts, so the NC file is
                                        // built only from the toolpath polylines picked later.
                                        for (int zz1 = 0; zz1 <= acPoly2.NumberOfVertices - 1; zz1++)
                                        {
                                            if (oo1 == 0)
                                            {
                                                tt = acPoly2.GetPoint3dAt(zz1).X;
                                                uu = acPoly2.GetPoint3dAt(zz1).Y;
                                                vv = acPoly2.GetPoint3dAt(zz1 + 1).X;
                                                ww = acPoly2.GetPoint3dAt(zz1 + 1).Y;
                                                zz = acPoly2.GetPoint3dAt(zz1).Z;
                                                oo1 = 1;
                                            }
                                            SegmentType styp = acPoly2.GetSegmentType(zz1);
                                            if (ss1 != 0)
                                            {
                                                // Every vertex is read through GetArcSegmentAt,
                                                // whatever its segment type. A result of radius 1
                                                // centered at the origin is then handled as a
                                                // straight segment.
                                                CircularArc3d arcObj = acPoly2.GetArcSegmentAt(zz1);
                                                //座標指定
                                                ptArc = Polar2Points(new Point2d(arcObj.Center.X, arcObj.Center.Y), 0, 10);
                                                //点Aから点Bまでのベクトルを取得
                                                vec1 = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(ptArc);
                                                // vec1, from the arc center to the point
                                                // Polar2Points gives at angle 0 and distance 10, is
                                                // the reference direction. vec2 runs from the center
                                                // to (cc, dd), the vertex this step starts from.
                                                vec2 = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(cc, dd));
                                                vecM = vec2;
                                                if (zz1 == acPoly2.NumberOfVertices - 1)
                                                {
                                                    vecM = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(aa, bb));
                                                }
                                                else
                                                {
                                                    vecM = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(acPoly2.GetPoint3dAt(zz1 + 1).X, acPoly2.GetPoint3dAt(zz1 + 1).Y));
                                                }
                                                //２つのﾍﾞｸﾄﾙの角度の取得
                                                angle1 = vec1.GetAngleTo(vec2);
                                                angle2 = vec1.GetAngleTo(vecM);
                                                dCenterX = cc - arcObj.Center.X;
                                                dCenterY = dd - arcObj.Center.Y;
                                                // GetAngleTo gives an unsigned angle, so the
                                                // vertex's side of the center decides the fold: a
                                                // vertex at or below the center's Y gets 6.28318
                                                // minus the angle. For example, if vec1 points along
                                                // +X, a vertex straight below the center gives
                                                // 1.571, which becomes 4.712. One straight above
                                                // keeps 1.571.
                                                if (dCenterY <= 0)
                                                {
                                                    angle1 = 6.28318 - angle1;
                                                    angle2 = 6.28318 - angle2;
                                                }
                                                if (dCenterY > 0)
                                                {
                                                    if (angle1 > 3.14159)
                                                    {
                                                        angle1 = 6.28318 - angle1;
                                                        angle2 = 6.28318 - angle2;
                                                    }
                                                }
                                                //座標指定（始点）
                                                ptArc = Polar2Points(new Point2d(arcObj.Center.X, arcObj.Center.Y), angle1 + arcObj.EndAngle, arcObj.Radius);
                                                // A radius-1 arc at the origin is written as a line
                                                // record: end point, start point, 9999.999 in both
                                                // center fields, and three marker fields. The end
                                                // point is the next vertex, or (aa, bb) on the last
                                                // vertex.
                                                if (arcObj.Radius == 1 && arcObj.Center.X == 0 && arcObj.Center.Y == 0)
                                                {
                                                    if (zz1 == acPoly2.NumberOfVertices - 1)
                                                    {
                                                        m_strToolpath.Add(Convert.ToDouble(aa).ToString("0.000"));
                                                        m_strToolpath.Add(Convert.ToDouble(bb).ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1 + 1).X).ToString("0.000"));
                                                        m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1 + 1).Y).ToString("0.000"));
                                                    }
                                                    m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1).X).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1).Y).ToString("0.000"));
                                                    m_strToolpath.Add("9999.999");
                                                    m_strToolpath.Add("9999.999");
                                                    // The last vertex's line record gets 0.001 in all
                                                    // three marker fields, which the parser reads as
                                                    // isLastLine; every other line record gets 0.000.
                                                    if (zz1 == acPoly2.NumberOfVertices - 1)
                                                    {
                                                        m_strToolpath.Add("0.001");
                                                        m_strToolpath.Add("0.001");
                                                        m_strToolpath.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        m_strToolpath.Add("0.000");
                                                        m_strToolpath.Add("0.000");
                                                        m_strToolpath.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    // A true arc record holds the end point, the start
                                                    // vertex, the center, angle1 as the start direction,
                                                    // the radius and the arc's EndAngle. When parsed,
                                                    // angle1 and EndAngle decide between G02 and G03.
                                                    if (zz1 == acPoly2.NumberOfVertices - 1)
                                                    {
                                                        m_strToolpath.Add(Convert.ToDouble(aa).ToString("0.000"));
                                                        m_strToolpath.Add(Convert.ToDouble(bb).ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1 + 1).X).ToString("0.000"));
                                                        m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1 + 1).Y).ToString("0.000"));
                                                    }
                                                    m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1).X).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1).Y).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(arcObj.Center.X).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(arcObj.Center.Y).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(angle1).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(arcObj.Radius).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(arcObj.EndAngle).ToString("0.000"));
                                                }
                                            }
                                            else
                                            {
                                                CircularArc3d arcObj = acPoly2.GetArcSegmentAt(zz1);
                                                //座標指定
                                                ptArc = Polar2Points(new Point2d(arcObj.Center.X, arcObj.Center.Y), 0, 10);
                                                //点Aから点Bまでのベクトルを取得
                                                vec1 = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(ptArc);
                                                vec2 = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(acPoly2.GetPoint3dAt(zz1).X, acPoly2.GetPoint3dAt(zz1).Y));
                                                vecM = vec2;
                                                if (zz1 == acPoly2.NumberOfVertices - 1)
                                                {
                                                    vecM = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(aa, bb));
                                                }
                                                else
                                                {
                                                    vecM = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(acPoly2.GetPoint3dAt(zz1 + 1).X, acPoly2.GetPoint3dAt(zz1 + 1).Y));
                                                }
                                                //２つのﾍﾞｸﾄﾙの角度の取得
                                                angle1 = vec1.GetAngleTo(vec2);
                                                angle2 = vec1.GetAngleTo(vecM);
                                                dCenterX = acPoly2.GetPoint3dAt(zz1).X - arcObj.Center.X;
                                                dCenterY = acPoly2.GetPoint3dAt(zz1).Y - arcObj.Center.Y;
                                                if (dCenterY <= 0)
                                                {
                                                    angle1 = 6.28318 - angle1;
                                                    angle2 = 6.28318 - angle2;
                                                }
                                                if (dCenterY > 0)
                                                {
                                                    if (angle1 > 3.14159)
                                                    {
                                                        angle1 = 6.28318 - angle1;
                                                        angle2 = 6.28318 - angle2;
                                                    }
                                                }
                                                //座標指定（始点）
                                                ptArc = Polar2Points(new Point2d(arcObj.Center.X, arcObj.Center.Y), angle1 + arcObj.EndAngle, arcObj.Radius);
                                                if (arcObj.Radius == 1 && arcObj.Center.X == 0 && arcObj.Center.Y == 0)
                                                {
                                                    if (zz1 == acPoly2.NumberOfVertices - 1)
                                                    {
                                                        m_strToolpath.Add(Convert.ToDouble(aa).ToString("0.000"));
                                                        m_strToolpath.Add(Convert.ToDouble(bb).ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1 + 1).X).ToString("0.000"));
                                                        m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1 + 1).Y).ToString("0.000"));
                                                    }
                                                    m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1).X).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1).Y).ToString("0.000"));
                                                    m_strToolpath.Add("9999.999");
                                                    m_strToolpath.Add("9999.999");
                                                    if (zz1 == acPoly2.NumberOfVertices - 1)
                                                    {
                                                        m_strToolpath.Add("0.001");
                                                        m_strToolpath.Add("0.001");
                                                        m_strToolpath.Add("0.001");
                                                    }
                                                    else
                                                    {
                                                        m_strToolpath.Add("0.000");
                                                        m_strToolpath.Add("0.000");
                                                        m_strToolpath.Add("0.000");
                                                    }
                                                }
                                                else
                                                {
                                                    if (zz1 == acPoly2.NumberOfVertices - 1)
                                                    {
                                                        m_strToolpath.Add(Convert.ToDouble(aa).ToString("0.000"));
                                                        m_strToolpath.Add(Convert.ToDouble(bb).ToString("0.000"));
                                                    }
                                                    else
                                                    {
                                                        m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1 + 1).X).ToString("0.000"));
                                                        m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1 + 1).Y).ToString("0.000"));
                                                    }
                                                    m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1).X).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(acPoly2.GetPoint3dAt(zz1).Y).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(arcObj.Center.X).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(arcObj.Center.Y).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(angle1).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(arcObj.Radius).ToString("0.000"));
                                                    m_strToolpath.Add(Convert.ToDouble(arcObj.EndAngle).ToString("0.000"));
                                                }
                                                // aa and bb get this vertex. This branch runs when
                                                // ss1 is 0 and then sets ss1 to 1, so within one
                                                // walk it handles only the first vertex taken.
                                                aa = acPoly2.GetPoint3dAt(zz1).X;
                                                bb = acPoly2.GetPoint3dAt(zz1).Y;
                                                ss1 += 1;
                                            }

                                            // cc and dd become the vertex the next step starts
                                            // from; on the last vertex they stay at that vertex
                                            // itself.
                                            if (zz1 == acPoly2.NumberOfVertices - 1)
                                            {
                                                cc = acPoly2.GetPoint3dAt(zz1).X;
                                                dd = acPoly2.GetPoint3dAt(zz1).Y;
                                            }
                                            else
                                            {
                                                cc = acPoly2.GetPoint3dAt(zz1 + 1).X;
                                                dd = acPoly2.GetPoint3dAt(zz1 + 1).Y;
                                            }
                                        }
                                        zr = 0;

                                        // The labels A and B are written at vertices 0 and 1,
                                        // height 5, at the Z of vertex 0, so the direction prompt
                                        // that follows can refer to them.
                                        using (ResultBuffer rb = new ResultBuffer())
                                        {
                                            rb.Add(new TypedValue((int)LispDataType.Text, ("text")));
                                            rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(tt, uu, zz)));
                                            rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                            rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                            rb.Add(new TypedValue((int)LispDataType.Text, ("A")));

                                            rb.Add(new TypedValue((int)LispDataType.Text, ("text")));
                                            rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(vv, ww, zz)));
                                            rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                            rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                            rb.Add(new TypedValue((int)LispDataType.Text, ("B")));

                                            // Send the values to the editor.
                                            acedCmd(rb.ResbufObject);
                                        }
                                        trz1.Commit();
                                    }
                                }

                                using (Transaction tr = doc.TransactionManager.StartTransaction())
                                {
                                    // Answer 1 keeps vertex order, cutting from A toward B; answer
                                    // 2 reverses the records. A U is sent as soon as a value is
                                    // read, before the range check, so an out-of-range value
                                    // returns after the U has run.
                                    PromptDoubleOptions pdro = new PromptDoubleOptions("\nアプローチはA点, 加工方向は < (A→B)--1 or (B→A)--2 >:");

                                    PromptDoubleResult pdrd = ed.GetDouble(pdro);
                                    if (pdrd.Status == PromptStatus.OK)
                                    {
                                        // The cast truncates, so 1.0 and 2.0 give 1 and 2; other
                                        // values end the command just below.
                                        cc1 = (int)pdrd.Value;
                                        ed.WriteMessage("\n加工方向は {0} です", pdrd.Value);
                                        using (ResultBuffer rb = new ResultBuffer())
                                        {
                                            //図面制御のﾃﾞｰﾀ
                                            rb.Add(new TypedValue((int)LispDataType.Text, ("U")));
                                            // Send the values to the editor.
                                            acedCmd(rb.ResbufObject);
                                        }
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", pdrd.Status);
                                        return;
                                    }
                                    if (pdrd.Value != 1 && pdrd.Value != 2)
                                    {
                                        ed.WriteMessage("\n入力値が範囲外です、中断します");
                                        return;
                                    }

                                    // The start point drives four steps: its S label, the nearest
                                    // measured point that sets the first offset distance, the side
                                    // passed to _offset, and (tt, uu), where the first header
                                    // record starts.
                                    PromptPointOptions pprStart = new PromptPointOptions("\nスタートポイントは: ");
                                    PromptPointResult ppoStart = ed.GetPoint(pprStart);
                                    Vector2d stp = new Point2d(pprr.Value.X, pprr.Value.Y).GetVectorTo(new Point2d(ppoStart.Value.X, ppoStart.Value.Y));
                                    if (ppoStart.Status == PromptStatus.OK)
                                    {
                                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", ppoStart.Value.X, ppoStart.Value.Y, ppoStart.Value.Z);
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", ppoStart.Status);
                                        return;
                                    }

                                    using (ResultBuffer rb = new ResultBuffer())
                                    {
                                        //X点ﾁｪｯｸ
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("text")));
                                        // The start point gets an "S" label. _measure then places
                                        // POINT entities along the loop every offsetSpacing units.
                                        rb.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(ppoStart.Value.X, ppoStart.Value.Y, zz)));
                                        //上の5は文字ｻｲｽﾞ、下の０は文字の角度
                                        rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                        rb.Add(new TypedValue((int)LispDataType.Double, 0));
                                        rb.Add(new TypedValue((int)LispDataType.Text, ("S")));

                                        rb.Add(new TypedValue((int)LispDataType.Text, ("_measure")));
                                        rb.Add(new TypedValue((int)LispDataType.ObjectId, per2.ObjectId));
                                        rb.Add(new TypedValue((int)LispDataType.Double, offsetSpacing));
                                        // Send the values to the editor.
                                        acedCmd(rb.ResbufObject);
                                    }
                                    // With every earlier POINT already erased, the points selected
                                    // here are the ones _measure just placed along the loop.
                                    TypedValue[] flt1 = { new TypedValue((int)DxfCode.Start, "POINT") };

                                    SelectionFilter Point_sf1 = new SelectionFilter(flt1);
                                    PromptSelectionResult psr1 = ed.SelectAll(Point_sf1);
                                    ss1 = 0;
                                    if (psr1.Status == PromptStatus.OK)
                                    {
                                        ObjectIdCollection idc = new ObjectIdCollection(psr1.Value.GetObjectIds());
                                        // trr is disposed without Commit, so its Erase calls do
                                        // not last. The SelectAll below finds the same points
                                        // again and erases them in a transaction that commits.
                                        using (Transaction trr = doc.TransactionManager.StartTransaction())
                                        {
                                            // 10000 is the starting minimum. A loop whose points
                                            // are all farther than that leaves nearestDistance at 10000 and
                                            // ptArc unchanged.
                                            nearestDistance = 10000;
                                            foreach (ObjectId id in idc)
                                            {
                                                using (Entity ent = trr.GetObject(id, OpenMode.ForWrite) as Entity)
                                                {
                                                    //対象図形のグリップを取得
                                                    Point3dCollection grips = new Point3dCollection();
                                                    ent.GetStretchPoints(grips);
                                                    foreach (Point3d grip in grips)
                                                    {
                                                        //選択した位置から、一番近いライン頂点を取得します。
                                                        //ﾎﾟｲﾝﾄ間の距離を求める
                                                        dist = new Point3d(ppoStart.Value.X, ppoStart.Value.Y, 0).DistanceTo(new Point3d(grip.X, grip.Y, 0));
                                                        // Using <= lets a later point at the same distance
                                                        // replace an earlier one. Only the XY distance
                                                        // counts, because Z is set to 0 on both points.
                                                        if (dist <= nearestDistance)
                                                        {
                                                            nearestDistance = dist;
                                                            ptArc = new Point2d(grip.X, grip.Y);
                                                        }
                                                    }
                                                    DBObject obj = trr.GetObject(id, OpenMode.ForWrite);
                                                    obj.Erase();
                                                }
                                            }
                                        }
                                    }
                                    //ダミーで書いたｽﾀｰﾄﾎﾟｲﾝﾄを消去
                                    psr1 = ed.SelectAll(Point_sf1);
                                    if (psr1.Status == PromptStatus.OK)
                                    {
                                        ObjectIdCollection idc = new ObjectIdCollection(psr1.Value.GetObjectIds());
                                        using (Transaction trc = doc.TransactionManager.StartTransaction())
                                        {
                                            foreach (ObjectId id in idc)
                                            {
                                                using (Entity ent = trc.GetObject(id, OpenMode.ForWrite) as Entity)
                                                {
                                                    Point3dCollection grips = new Point3dCollection();
                                                    ent.GetStretchPoints(grips);
                                                    DBObject obj = trc.GetObject(id, OpenMode.ForWrite);
                                                    obj.Erase();
                                                }
                                            }
                                            // 変更を保存
                                            trc.Commit();
                                        }
                                    }
                                    using (ResultBuffer rbr = new ResultBuffer())
                                    {
                                        //図面制御のﾃﾞｰﾀ
                                        rbr.Add(new TypedValue((int)LispDataType.Text, ("U")));
                                        // Send the values to the editor.
                                        acedCmd(rbr.ResbufObject);
                                    }

                                    // Answer 1 offsets the loop toward the start point. Any other
                                    // value, 2 or not, skips the offsets and leaves the drawing as
                                    // it is for the toolpath picks.
                                    PromptDoubleOptions pdt = new PromptDoubleOptions("\n加工ﾗｲﾝのｵﾌｾｯﾄは <Yes--1 or No--2 >:");

                                    PromptDoubleResult pddr = ed.GetDouble(pdt);
                                    if (pddr.Status == PromptStatus.OK)
                                    {
                                        cc1 = (int)pdrd.Value;
                                        ed.WriteMessage("\nｵﾌｾｯﾄは {0} です", pddr.Value);
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nステータス {0}", pddr.Status);
                                        return;
                                    }

                                    if (pddr.Value == 1)
                                    {
                                        // The first offset is 0.01 inside the distance to the
                                        // nearest measured point. The next steps continue from nearestDistance
                                        // itself in offsetSpacing decrements. For example, with nearestDistance = 10 and
                                        // offsetSpacing = 3 the offsets are 9.99, 7, 4 and 1. offsetSpacing was checked
                                        // to be positive above, so this loop ends.
                                        offsetDistance = nearestDistance - 0.01;
                                        while (offsetDistance > 0)
                                        {
                                            using (ResultBuffer rb = new ResultBuffer())
                                            {
                                                //図面制御のﾃﾞｰﾀ
                                                rb.Add(new TypedValue((int)LispDataType.Text, ("_offset")));
                                                // _offset gets the distance, the loop's ObjectId,
                                                // the start point as the side to offset toward, and
                                                // an empty string that ends the command.
                                                rb.Add(new TypedValue((int)LispDataType.Double, offsetDistance));
                                                rb.Add(new TypedValue((int)LispDataType.ObjectId, per2.ObjectId));
                                                rb.Add(new TypedValue((int)LispDataType.Point3d, ppoStart.Value));
                                                rb.Add(new TypedValue((int)LispDataType.Text, ("")));
                                                // Send the values to the editor.
                                                acedCmd(rb.ResbufObject);
                                            }
                                            // This exact double comparison holds only on the first
                                            // pass, because offsetDistance still holds the value assigned just
                                            // above.
                                            if (offsetDistance == nearestDistance - 0.01)
                                            {
                                                offsetDistance += 0.01;
                                            }
                                            offsetDistance -= offsetSpacing;
                                        }
                                    }
                                    tr.Commit();

                                    // (tt, uu) becomes the start point, which is where the first
                                    // toolpath polyline's header record begins.
                                    tt = ppoStart.Value.X;
                                    uu = ppoStart.Value.Y;
                                }
                                // trz covers the toolpath picks, their flattening into records,
                                // and the writing of every depth pass for this loop.
                                using (Transaction trz = acCurDb.TransactionManager.StartTransaction())
                                {
                                    //ﾌｧｲﾙ作成
                                    m_strToolpath.Clear();
                                    // The toolpath polylines are picked one at a time through
                                    // classGetEnt's GetEnt. The first must be an LWPOLYLINE, and
                                    // picking continues until a pick fails or returns another
                                    // type.
                                    NcCommands.classGetEnt ect = new NcCommands.classGetEnt("\n加工のポリラインを選択:");
                                    PromptEntityResult pe = ect.GetEnt;
                                    if (pe.Status != PromptStatus.OK)
                                    {
                                        ed.WriteMessage("\nステータス {0}", pe.Status);
                                        return;
                                    }
                                    ed.WriteMessage("\n図形は: {0}", pe.ObjectId.ObjectClass.DxfName);
                                    if (pe.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
                                    {
                                        ed.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
                                        return;
                                    }
                                    oo1 = 0;
                                    while (pe.Status == PromptStatus.OK && pe.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                                    {
                                        ss1 = 0;
                                        // Each picked toolpath is opened for write only long
                                        // enough to set color index 3; the color lasts once trz
                                        // commits.
                                        acPoly3 = (Polyline)trz.GetObject(pe.ObjectId, OpenMode.ForRead);
                                        acPoly3.UpgradeOpen();
                                        //ﾎﾟﾘﾗｲﾝ色
                                        acPoly3.ColorIndex = 3;
                                        acPoly3.DowngradeOpen();
                                        if (pe.Status == PromptStatus.OK)
                                        {
                                            if (cc1 == 1)
                                            {
                                                // The header record is a straight line from (tt, uu)
                                                // to vertex 0 of this polyline. For the first
                                                // polyline, (tt, uu) is the picked start point. For
                                                // later ones it is the last vertex of the polyline
                                                // before, so the path links the toolpaths in pick
                                                // order.
                                                m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(0).X).ToString("0.000"));
                                                m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(0).Y).ToString("0.000"));
                                                m_strToolpath2.Add(Convert.ToDouble(tt).ToString("0.000"));
                                                m_strToolpath2.Add(Convert.ToDouble(uu).ToString("0.000"));
                                                m_strToolpath2.Add("9999.999");
                                                m_strToolpath2.Add("9999.999");
                                                m_strToolpath2.Add("0.000");
                                                m_strToolpath2.Add("0.000");
                                                m_strToolpath2.Add("0.000");
                                            }
                                            else
                                            {
                                                // The reversed header is laid out back to front
                                                // already, because it goes into m_strToolpath before
                                                // the segment list is reversed. Parsed in the cc1 =
                                                // 2 order and then swapped, it gives the same line
                                                // from (tt, uu) to vertex 0.
                                                m_strToolpath2.Add("0.000");
                                                m_strToolpath2.Add("0.000");
                                                m_strToolpath2.Add("0.000");
                                                m_strToolpath2.Add("9999.999");
                                                m_strToolpath2.Add("9999.999");
                                                m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(0).Y).ToString("0.000"));
                                                m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(0).X).ToString("0.000"));
                                                m_strToolpath2.Add(Convert.ToDouble(uu).ToString("0.000"));
                                                m_strToolpath2.Add(Convert.ToDouble(tt).ToString("0.000"));
                                            }

                                            // The header joins the loop's list now, and
                                            // m_strToolpath2 is emptied so that it takes only this
                                            // polyline's segments.
                                            m_strToolpath.AddRange(m_strToolpath2);
                                            m_strToolpath2.Clear();
                                            for (int zz1 = 0; zz1 <= acPoly3.NumberOfVertices - 1; zz1++)
                                            {
                                                SegmentType styp = acPoly3.GetSegmentType(zz1);
                                                // ss1 was reset to 0 for this polyline, so vertex 0
                                                // takes the else branch and every later vertex comes
                                                // here. The previous step set (cc, dd) to this
                                                // vertex, so this branch measures the start
                                                // direction from it.
                                                if (ss1 != 0)
                                                {
                                                    CircularArc3d arcObj = acPoly3.GetArcSegmentAt(zz1);
                                                    //座標指定
                                                    ptArc = Polar2Points(new Point2d(arcObj.Center.X, arcObj.Center.Y), 0, 10);
                                                    //点Aから点Bまでのベクトルを取得
                                                    vec1 = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(ptArc);
                                                    vec2 = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(cc, dd));
                                                    vecM = vec2;
                                                    if (zz1 == acPoly3.NumberOfVertices - 1)
                                                    {
                                                        // On the last vertex the segment ends at (aa, bb),
                                                        // which holds vertex 0, so the last record closes
                                                        // the loop; other vertices end at the next vertex.
                                                        vecM = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(aa, bb));
                                                    }
                                                    else
                                                    {
                                                        vecM = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(acPoly3.GetPoint3dAt(zz1 + 1).X, acPoly3.GetPoint3dAt(zz1 + 1).Y));
                                                    }
                                                    //２つのﾍﾞｸﾄﾙの角度の取得
                                                    angle1 = vec1.GetAngleTo(vec2);
                                                    angle2 = vec1.GetAngleTo(vecM);
                                                    dCenterX = cc - arcObj.Center.X;
                                                    dCenterY = dd - arcObj.Center.Y;
                                                    // This is the same fold as in the first walk: a
                                                    // start vertex at or below the center's Y gets
                                                    // 6.28318 minus the unsigned angle, so angle1 covers
                                                    // a full turn.
                                                    if (dCenterY <= 0)
                                                    {
                                                        angle1 = 6.28318 - angle1;
                                                        angle2 = 6.28318 - angle2;
                                                    }
                                                    if (dCenterY > 0)
                                                    {
                                                        if (angle1 > 3.14159)
                                                        {
                                                            angle1 = 6.28318 - angle1;
                                                            angle2 = 6.28318 - angle2;
                                                        }
                                                    }
                                                    //座標指定（始点）
                                                    ptArc = Polar2Points(new Point2d(arcObj.Center.X, arcObj.Center.Y), angle1 + arcObj.EndAngle, arcObj.Radius);
                                                    // The record layout matches the first walk: next
                                                    // vertex, then this vertex, then either the 9999.999
                                                    // line markers with 0.000 or 0.001, or the center,
                                                    // angle1, radius and EndAngle.
                                                    if (arcObj.Radius == 1 && arcObj.Center.X == 0 && arcObj.Center.Y == 0)
                                                    {
                                                        if (zz1 == acPoly3.NumberOfVertices - 1)
                                                        {
                                                            m_strToolpath2.Add(Convert.ToDouble(aa).ToString("0.000"));
                                                            m_strToolpath2.Add(Convert.ToDouble(bb).ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1 + 1).X).ToString("0.000"));
                                                            m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1 + 1).Y).ToString("0.000"));
                                                        }
                                                        m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1).X).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1).Y).ToString("0.000"));
                                                        m_strToolpath2.Add("9999.999");
                                                        m_strToolpath2.Add("9999.999");
                                                        if (zz1 == acPoly3.NumberOfVertices - 1)
                                                        {
                                                            m_strToolpath2.Add("0.001");
                                                            m_strToolpath2.Add("0.001");
                                                            m_strToolpath2.Add("0.001");
                                                        }
                                                        else
                                                        {
                                                            m_strToolpath2.Add("0.000");
                                                            m_strToolpath2.Add("0.000");
                                                            m_strToolpath2.Add("0.000");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (zz1 == acPoly3.NumberOfVertices - 1)
                                                        {
                                                            m_strToolpath2.Add(Convert.ToDouble(aa).ToString("0.000"));
                                                            m_strToolpath2.Add(Convert.ToDouble(bb).ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1 + 1).X).ToString("0.000"));
                                                            m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1 + 1).Y).ToString("0.000"));
                                                        }
                                                        m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1).X).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1).Y).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(arcObj.Center.X).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(arcObj.Center.Y).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(angle1).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(arcObj.Radius).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(arcObj.EndAngle).ToString("0.000"));
                                                    }
                                                    tt = acPoly3.GetPoint3dAt(zz1).X;
                                                    uu = acPoly3.GetPoint3dAt(zz1).Y;
                                                }
                                                else
                                                {
                                                    CircularArc3d arcObj = acPoly3.GetArcSegmentAt(zz1);
                                                    //座標指定
                                                    ptArc = Polar2Points(new Point2d(arcObj.Center.X, arcObj.Center.Y), 0, 10);
                                                    //点Aから点Bまでのベクトルを取得
                                                    vec1 = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(ptArc);
                                                    vec2 = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(acPoly3.GetPoint3dAt(zz1).X, acPoly3.GetPoint3dAt(zz1).Y));
                                                    vecM = vec2;
                                                    if (zz1 == acPoly3.NumberOfVertices - 1)
                                                    {
                                                        vecM = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(aa, bb));
                                                    }
                                                    else
                                                    {
                                                        vecM = new Point2d(arcObj.Center.X, arcObj.Center.Y).GetVectorTo(new Point2d(acPoly3.GetPoint3dAt(zz1 + 1).X, acPoly3.GetPoint3dAt(zz1 + 1).Y));
                                                    }
                                                    //２つのﾍﾞｸﾄﾙの角度の取得
                                                    angle1 = vec1.GetAngleTo(vec2);
                                                    angle2 = vec1.GetAngleTo(vecM);
                                                    dCenterX = acPoly3.GetPoint3dAt(zz1).X - arcObj.Center.X;
                                                    dCenterY = acPoly3.GetPoint3dAt(zz1).Y - arcObj.Center.Y;
                                                    if (dCenterY <= 0)
                                                    {
                                                        angle1 = 6.28318 - angle1;
                                                        angle2 = 6.28318 - angle2;
                                                    }
                                                    if (dCenterY > 0)
                                                    {
                                                        if (angle1 > 3.14159)
                                                        {
                                                            angle1 = 6.28318 - angle1;
                                                            angle2 = 6.28318 - angle2;
                                                        }
                                                    }
                                                    //座標指定（始点）
                                                    ptArc = Polar2Points(new Point2d(arcObj.Center.X, arcObj.Center.Y), angle1 + arcObj.EndAngle, arcObj.Radius);
                                                    if (arcObj.Radius == 1 && arcObj.Center.X == 0 && arcObj.Center.Y == 0)
                                                    {
                                                        if (zz1 == acPoly3.NumberOfVertices - 1)
                                                        {
                                                            m_strToolpath2.Add(Convert.ToDouble(aa).ToString("0.000"));
                                                            m_strToolpath2.Add(Convert.ToDouble(bb).ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1 + 1).X).ToString("0.000"));
                                                            m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1 + 1).Y).ToString("0.000"));
                                                        }
                                                        m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1).X).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1).Y).ToString("0.000"));
                                                        m_strToolpath2.Add("9999.999");
                                                        m_strToolpath2.Add("9999.999");
                                                        if (zz1 == acPoly3.NumberOfVertices - 1)
                                                        {
                                                            m_strToolpath2.Add("0.001");
                                                            m_strToolpath2.Add("0.001");
                                                            m_strToolpath2.Add("0.001");
                                                        }
                                                        else
                                                        {
                                                            m_strToolpath2.Add("0.000");
                                                            m_strToolpath2.Add("0.000");
                                                            m_strToolpath2.Add("0.000");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (zz1 == acPoly3.NumberOfVertices - 1)
                                                        {
                                                            m_strToolpath2.Add(Convert.ToDouble(aa).ToString("0.000"));
                                                            m_strToolpath2.Add(Convert.ToDouble(bb).ToString("0.000"));
                                                        }
                                                        else
                                                        {
                                                            m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1 + 1).X).ToString("0.000"));
                                                            m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1 + 1).Y).ToString("0.000"));
                                                        }
                                                        m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1).X).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(acPoly3.GetPoint3dAt(zz1).Y).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(arcObj.Center.X).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(arcObj.Center.Y).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(angle1).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(arcObj.Radius).ToString("0.000"));
                                                        m_strToolpath2.Add(Convert.ToDouble(arcObj.EndAngle).ToString("0.000"));
                                                    }
                                                    // Only vertex 0 reaches this branch, so aa and bb
                                                    // keep vertex 0 for the closing record, and ss1
                                                    // becomes 1.
                                                    aa = acPoly3.GetPoint3dAt(zz1).X;
                                                    bb = acPoly3.GetPoint3dAt(zz1).Y;
                                                    ss1 += 1;
                                                }

                                                // cc and dd become the next start vertex; on the
                                                // last vertex they keep the vertex itself.
                                                if (zz1 == acPoly3.NumberOfVertices - 1)
                                                {
                                                    cc = acPoly3.GetPoint3dAt(zz1).X;
                                                    dd = acPoly3.GetPoint3dAt(zz1).Y;
                                                }
                                                else
                                                {
                                                    cc = acPoly3.GetPoint3dAt(zz1 + 1).X;
                                                    dd = acPoly3.GetPoint3dAt(zz1 + 1).Y;
                                                }
                                                // tt and uu follow the current vertex. After the
                                                // last vertex they hold it, and it becomes the start
                                                // of the next polyline's header record.
                                                tt = acPoly3.GetPoint3dAt(zz1).X;
                                                uu = acPoly3.GetPoint3dAt(zz1).Y;
                                            }

                                            zr = 0;
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\nポリラインではありません");
                                        }
                                        // Reverse flips this polyline's segment strings one by
                                        // one, which reverses both the segment order and the nine
                                        // fields inside each record. The header already in
                                        // m_strToolpath is not reversed.
                                        if (cc1 == 2)
                                        {
                                            m_strToolpath2.Reverse();
                                        }
                                        // The polyline's segments join the loop's list after its
                                        // header, and the next toolpath pick follows.
                                        m_strToolpath.AddRange(m_strToolpath2);
                                        m_strToolpath2.Clear();

                                        zr = 0;
                                        ect = new NcCommands.classGetEnt("\n加工のポリラインを選択:");
                                        pe = ect.GetEnt;
                                    }
                                    // The finished loop list is copied into m_strToolpath2, which
                                    // each depth pass replays from its first string.
                                    m_strToolpath2.Clear();
                                    m_strToolpath2.AddRange(m_strToolpath);

                                    //ｼﾞｰ-ｺｰﾄﾞの初め頭
                                    if (headerWritten == 0)
                                    {
                                        // The header sets absolute mode, G92 at the
                                        // coordinate-system offsets and rapid height, spindle on
                                        // and coolant, the feed, and a rapid to the same point.
                                        // For example, spindleSpeed 1200 and offsets (10, -5) with
                                        // rapid height 50 give S1200 and G92X10.000Y-5.000Z50.000.
                                        ncWriter.WriteLine("%");
                                        ncWriter.WriteLine("G90");
                                        ncWriter.WriteLine("G92X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", ppo.Value.X - dumyx, ppo.Value.Y - dumyy, rapidHeight);
                                        ncWriter.WriteLine("S{0:0}", spindleSpeed);
                                        ncWriter.WriteLine("M03");
                                        ncWriter.WriteLine("M08");
                                        ncWriter.WriteLine("F{0:0}", feedRate);
                                        ncWriter.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", ppo.Value.X - dumyx, ppo.Value.Y - dumyy, rapidHeight);
                                        headerWritten = 1;
                                    }
                                    int XH = 1;
                                    cc = 999;
                                    dd = 999;
                                    // RM stays 0 until the first record of a pass has written the
                                    // approach. MP stays 0 until WriteLinearMove has written the
                                    // compensation code. Both are reset for every pass, so each
                                    // pass approaches again and turns compensation on again.
                                    int RM = 0;
                                    int MP = 0;
                                    // Depth passes start at the machining start height and step by
                                    // depthStep. For example, with start 0, end −5 and step −2 the passes
                                    // are at 0, −2, −4 and −5, and the next value, −7, ends the
                                    // loop.
                                    passDepth = startHeight;
                                    lastPass = 0;

                                    // If startHeight is below endHeight the loop body never runs,
                                    // and this loop adds no cutting blocks after the header.
                                    while (passDepth >= endHeight)
                                    {
                                        if (XH == 2)
                                        {
                                            zr = 0;
                                        }
                                        if (XH == 1 && zr == 1)
                                        {
                                            zr = 2;
                                        }
                                        if (XH == 1 && zr == 3)
                                        {
                                            zr = 2;
                                        }
                                        RM = 0;
                                        MP = 0;
                                        // Strings are consumed nine at a time, and field says
                                        // which value the next string is. With cc1 = 1 a record
                                        // reads end X, end Y, start X, start Y, center X, center
                                        // Y, start angle, radius and end angle. With cc1 = 2 the
                                        // records were reversed, so the same values are read from
                                        // the other end, end angle first and end X last.
                                        foreach (string XX in m_strToolpath2)
                                        {
                                            //GCODEﾃﾞｰﾀを１値ずつ読み込む
                                            if (field == 0)
                                            {
                                                if (cc1 == 1)
                                                {
                                                    endX = double.Parse(XX);
                                                }
                                                else
                                                {
                                                    arcEnd = double.Parse(XX);
                                                }
                                                field = 1;
                                            }
                                            else if (field == 1)
                                            {
                                                if (cc1 == 1)
                                                {
                                                    endY = double.Parse(XX);
                                                }
                                                else
                                                {
                                                    arcRadius = double.Parse(XX);
                                                }
                                                field = 2;
                                            }
                                            else if (field == 2)
                                            {
                                                if (cc1 == 1)
                                                {
                                                    startX = double.Parse(XX);
                                                }
                                                else
                                                {
                                                    arcAngle = double.Parse(XX);
                                                }
                                                field = 3;
                                            }
                                            else if (field == 3)
                                            {
                                                if (cc1 == 1)
                                                {
                                                    startY = double.Parse(XX);
                                                }
                                                else
                                                {
                                                    centerY = double.Parse(XX);
                                                }
                                                field = 4;
                                            }
                                            else if (field == 4)
                                            {
                                                // Position 4 is the middle of the nine, so center X
                                                // is read there in both orders.
                                                centerX = double.Parse(XX);
                                                field = 5;
                                            }
                                            else if (field == 5)
                                            {
                                                if (cc1 == 1)
                                                {
                                                    centerY = double.Parse(XX);
                                                }
                                                else
                                                {
                                                    startY = double.Parse(XX);
                                                }
                                                field = 6;
                                            }
                                            else if (field == 6)
                                            {
                                                if (cc1 == 1)
                                                {
                                                    arcAngle = double.Parse(XX);
                                                }
                                                else
                                                {
                                                    startX = double.Parse(XX);
                                                }
                                                field = 7;
                                            }
                                            else if (field == 7)
                                            {
                                                if (cc1 == 1)
                                                {
                                                    arcRadius = double.Parse(XX);
                                                }
                                                else
                                                {
                                                    endY = double.Parse(XX);
                                                }
                                                field = 8;
                                            }
                                            else if (field == 8)
                                            {
                                                if (cc1 == 1)
                                                {
                                                    arcEnd = double.Parse(XX);
                                                }
                                                else
                                                {
                                                    endX = double.Parse(XX);
                                                }
                                                field = 0;
                                                // isLine is true for line records and header
                                                // records, whose center fields hold 9999.999.
                                                // isLastLine marks a last-vertex line record, which
                                                // has 0.001 in all three angle and radius fields.
                                                bool isLine = centerX == 9999.999 && centerY == 9999.999;
                                                bool isLastLine = arcAngle == 0.001 && arcRadius == 0.001 && arcEnd == 0.001;
                                                // Only the first record of a pass: move to its
                                                // start, go down to start height + 5, then feed to
                                                // the pass depth. The Z+5 line is the same for
                                                // every compensation value.
                                                if (RM == 0)
                                                {
                                                    ed.WriteMessage("\nNCデータ作成中です。お待ちください。");
                                                    // In the forward order the first record is the
                                                    // header, so startX and startY are the picked start
                                                    // point. The X Y line has no motion word and takes
                                                    // the last modal motion, G00 from the header or from
                                                    // the end of the previous pass. With startHeight 0
                                                    // it then writes Z5.000 and, for example,
                                                    // G01Z-2.000.
                                                    if (cc1 == 1)
                                                    {
                                                        ncWriter.WriteLine("X{0:0.000}Y{1:0.000}", startX - dumyx, startY - dumyy);
                                                        if (DDD == 0)
                                                        {
                                                            ncWriter.WriteLine("Z{0:0.000}", startHeight + 5);
                                                        }
                                                        if (DDD == 1)
                                                        {
                                                            ncWriter.WriteLine("Z{0:0.000}", startHeight + 5);
                                                        }
                                                        if (DDD == 2)
                                                        {
                                                            ncWriter.WriteLine("Z{0:0.000}", startHeight + 5);
                                                        }
                                                        ncWriter.WriteLine("G01Z{0:0.000}", passDepth);
                                                    }
                                                    else
                                                    {
                                                        // In the reversed layout the header's end fields
                                                        // hold (tt, uu) before the swap below, so this line
                                                        // also moves to the picked start point. The
                                                        // last-line and arc branches here are taken only
                                                        // when a list begins with such a record.
                                                        if (isLine)
                                                        {
                                                            if (!isLastLine)
                                                            {
                                                                ncWriter.WriteLine("X{0:0.000}Y{1:0.000}", endX - dumyx, endY - dumyy);
                                                            }
                                                            if (DDD == 0)
                                                            {
                                                                ncWriter.WriteLine("Z{0:0.000}", startHeight + 5);
                                                            }
                                                            if (DDD == 1)
                                                            {
                                                                ncWriter.WriteLine("Z{0:0.000}", startHeight + 5);
                                                            }
                                                            if (DDD == 2)
                                                            {
                                                                ncWriter.WriteLine("Z{0:0.000}", startHeight + 5);
                                                            }
                                                            if (!isLastLine)
                                                            {
                                                                ncWriter.WriteLine("G01Z{0:0.000}", passDepth);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (isLastLine)
                                                            {
                                                                ncWriter.WriteLine("X{0:0.000}Y{1:0.000}", endX - dumyx, endY - dumyy);
                                                            }
                                                            else
                                                            {
                                                                ncWriter.WriteLine("X{0:0.000}Y{1:0.000}", endX - dumyx, endY - dumyy);
                                                                ncWriter.WriteLine("Z{0:0.000}", startHeight + 5);
                                                            }
                                                            ncWriter.WriteLine("G01Z{0:0.000}", passDepth);
                                                        }
                                                    }
                                                    zr = 1;
                                                }
                                                RM = 1;
                                                if (XH == 1 && zr == 2)
                                                {
                                                    zr = 3;
                                                }
                                                // For the reverse direction, start and end are
                                                // swapped so each segment is cut from its later
                                                // vertex back to its earlier one; cc and dd hold the
                                                // values during the swap.
                                                if (cc1 == 2)
                                                {
                                                    cc = startX;
                                                    dd = startY;
                                                    startX = endX;
                                                    startY = endY;
                                                    endX = cc;
                                                    endY = dd;
                                                }
                                                else
                                                {
                                                    cc = endX;
                                                    dd = endY;
                                                }
                                                if (isLine)
                                                {
                                                    //直線
                                                    if (isLastLine)
                                                    {
                                                        // A last-vertex line record is cut forward unless
                                                        // its end is exactly (0, 0) in drawing coordinates.
                                                        // Reversed, a record ending at (0, 0) is cut and
                                                        // then followed by G01Z at the pass depth, and any
                                                        // other is cut plainly.
                                                        if (cc1 == 1)
                                                        {
                                                            if (!(endX == 0 && endY == 0))
                                                            {
                                                                if (XH == 1)
                                                                {
                                                                    WriteLinearMove(ncWriter, endX - dumyx, endY - dumyy, DDD, ref MP);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            if (endX == 0 && endY == 0)
                                                            {
                                                                WriteLinearMove(ncWriter, endX - dumyx, endY - dumyy, DDD, ref MP);
                                                                ncWriter.WriteLine("G01Z{0:0.000}", passDepth);
                                                            }
                                                            else
                                                            {
                                                                WriteLinearMove(ncWriter, endX - dumyx, endY - dumyy, DDD, ref MP);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Ordinary line records and header records go
                                                        // through WriteLinearMove; the first one in a pass
                                                        // gets the compensation prefix and the rest get
                                                        // plain G01.
                                                        WriteLinearMove(ncWriter, endX - dumyx, endY - dumyy, DDD, ref MP);
                                                    }
                                                    cc = endX;
                                                    dd = endY;
                                                }
                                                else
                                                {
                                                    //円弧指令
                                                    Point2d ptCcw = Polar2Points(new Point2d(centerX, centerY), arcAngle + arcEnd, arcRadius);
                                                    // ptCcw is the point Polar2Points gives at arcAngle
                                                    // + arcEnd about the center, and ptCw the one at
                                                    // arcAngle − arcEnd, both at the record's radius.
                                                    // Forward, an end point within 0.1 of ptCcw in both
                                                    // X and Y gives G03, and otherwise G02. Reversed,
                                                    // the start after the swap is tested against ptCw.
                                                    Point2d ptCw = Polar2Points(new Point2d(centerX, centerY), arcAngle - arcEnd, arcRadius);
                                                    if (cc1 == 1)
                                                    {
                                                        if (endX > ptCcw.X - 0.1 && endX < ptCcw.X + 0.1 && endY > ptCcw.Y - 0.1 && endY < ptCcw.Y + 0.1)
                                                        {
                                                            ncWriter.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", endX - dumyx, endY - dumyy, centerX - startX, centerY - startY);
                                                        }
                                                        else
                                                        {
                                                            ncWriter.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", endX - dumyx, endY - dumyy, centerX - startX, centerY - startY);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (startX > ptCw.X - 0.1 && startX < ptCw.X + 0.1 && startY > ptCw.Y - 0.1 && startY < ptCw.Y + 0.1)
                                                        {
                                                            ncWriter.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", endX - dumyx, endY - dumyy, centerX - startX, centerY - startY);
                                                        }
                                                        else
                                                        {
                                                            ncWriter.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", endX - dumyx, endY - dumyy, centerX - startX, centerY - startY);
                                                        }
                                                    }
                                                    cc = endX;
                                                    dd = endY;
                                                }
                                            }
                                        }
                                        // When a step lands exactly on the end height, the clamp
                                        // is not applied. For start 0, end −4 and step −2, the
                                        // cuts are at 0, −2 and −4. The next value, −6, is not
                                        // clamped because −4 is not above −4, so the loop ends.
                                        passDepth += depthStep;
                                        // The first step that goes below the end height is clamped
                                        // to it once, unless the last pass was already at endHeight, so the
                                        // bottom pass is cut exactly once at endHeight. The next step then
                                        // ends the loop.
                                        if (endHeight > passDepth && lastPass == 0 && passDepth - depthStep > endHeight)
                                        {
                                            passDepth = endHeight;
                                            lastPass = 1;
                                        }
                                        // Each pass ends by cancelling compensation and rapiding
                                        // to rapidHeight. The next pass therefore starts its
                                        // approach from there, and its first linear move writes
                                        // the compensation code again.
                                        ncWriter.WriteLine("G40");
                                        ncWriter.WriteLine("G00Z{0, 0:F3}", rapidHeight);
                                    }
                                    // A LWPOLYLINE pick here starts another loop in the same file.
                                    // Any other pick, or Enter/Esc, ends the outer loop and the
                                    // footer is written.
                                    peo = new PromptEntityOptions("\nポリラインを選択:");
                                    per = ed.GetEntity(peo);
                                    // m_strToolpath2 is cleared and trz committed, which keeps the
                                    // toolpaths' color change; the next loop then starts from an
                                    // empty list.
                                    m_strToolpath2.Clear();
                                    trz.Commit();
                                }
                            }
                            // The footer is written once, after the last loop: spindle stop,
                            // coolant off, program end, and the closing %.
                            ncWriter.WriteLine("M05");
                            ncWriter.WriteLine("M09");
                            ncWriter.WriteLine("M30");
                            ncWriter.WriteLine("%");
                            ncWriter.Close();
                        }
                        // Two U commands are sent after the NC file is closed.
                        using (ResultBuffer rb = new ResultBuffer())
                        {
                            rb.Add(new TypedValue((int)LispDataType.Text, ("U")));
                            rb.Add(new TypedValue((int)LispDataType.Text, ("U")));
                            // Send the values to the editor.
                            acedCmd(rb.ResbufObject);
                        }
                    }
                }
            }
            finally
            {
            }
            // These closing messages are printed after a completed run, and also when the file
            // prompt or the dialog did not return OK.
            ed.WriteMessage("\n　");
            ed.WriteMessage("\n　");
            ed.WriteMessage("\nNC-POK2");
            ed.WriteMessage("\n終了します");
        }
        else
        {
            // Reached only when envP stayed 0; the message box is all the command does then.
            MessageBox.Show("体験期限が過ぎました", "体験版");
        }
    }

    /// <summary>
    /// Writes one linear move to writer. While compensationOn is 0, the move is prefixed with G40,
    /// G41 or G42 for compensation 0, 1 or 2, and G41 and G42 get D1. compensationOn is then set to
    /// 1 through the ref, and later calls write plain G01. For example, compensation 1 and (12.5,
    /// -3) give G41G01X12.500Y-3.000D1, and the next call gives G01X... alone.
    /// </summary>
    private static void WriteLinearMove(StreamWriter writer, double x, double y, int compensation, ref int compensationOn)
    {
        if (compensationOn == 1)
        {
            writer.WriteLine("G01X{0:0.000}Y{1:0.000}", x, y);
        }
        else
        {
            if (compensation == 0)
            {
                writer.WriteLine("G40G01X{0:0.000}Y{1:0.000}", x, y);
            }
            if (compensation == 1)
            {
                writer.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", x, y);
            }
            if (compensation == 2)
            {
                writer.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", x, y);
            }
            compensationOn = 1;
        }
    }
}
