/*
 * Implements the NC-ANA3 command, which writes a G-code program that mills circular holes in
 * stepped depth passes. The whole command is gated by comparing the current year and month with
 * fixed values. Inside the gate, a dialog supplies the depths, step, diameter, compensation,
 * offset, spindle speed and feed, and then the user picks an output file. If the user selects text
 * objects, rows that look like coordinate-table lines give the hole centers; otherwise the user
 * picks an origin and a single center. Both paths write the same header, the per-depth circle
 * passes and the footer, each inside one using block that creates or overwrites the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GrxCAD.Runtime;
using GrxCAD.EditorInput;
using GrxCAD.Geometry;

namespace selrenex

{
    public partial class CuttingPathPlugin : Form1
    {
        // NC-ANA3
        [CommandMethod("NC-ANA3")]
        public void GenerateHoleMilling()
        {
            // Parameter dialog whose testData1 to testData8 strings are parsed only after it
            // returns OK.
            Form4 myForm = new Form4();

            // Confirmation dialog shown only when the chosen output file already exists.
            Form6 overwriteDialog = new Form6();

            Document doc = GrxCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            List<String> TextList = new List<String>();
            List<String> XYList = new List<String>();
            List<String> XYListHantei = new List<String>();
            int Tuika46 = 0;
            // Shared by every pass of the manual-point path, so the end-depth clamp there can
            // happen at most once per command run.
            int clampDone = 0;
            double Tuika7;
            double Tuika8;
            // Current pass depth, reset to the start depth before each hole's loop.
            double Tuika15 = 0;
            // Prefixed to the approach move; it stays empty if the dialog value is not 1, 2 or 3.
            string compensationCode = "";
            // Appended to the approach move; it stays empty for choice 3 or any value outside 1 to
            // 3.
            string offsetWord = "";

              
            DateTime DTimeNow = DateTime.Now;//現在日時を取得
            int paasword1 = DTimeNow.Year;//年を抽出
            // Stays 0 unless the current year and month match one of the two comparisons below,
            // and 0 sends control to the message box at the end.
            int paasword2 = 0;
            int paasword3 = DTimeNow.Month;//月を抽出

            if (paasword1 == 2025 && paasword3 == 1 && paasword2 == 0)
            {
                paasword2 = 1;//対象年月日の場合
            }

            if (paasword1 == 2025 && paasword3 == 2 && paasword2 == 0)
            {
                paasword2 = 1;//対象年月日の場合
            }


            // この入力をゲート

            if (paasword2 == 1)
            {



                // Everything below runs only when the year and month matched.
                ed.WriteMessage("\n穴のミーリング加工プログラム");

                // Cancelling this dialog skips all file work and falls through to the closing
                // messages.
                if (GrxCAD.ApplicationServices.Application.ShowModalDialog(myForm) == System.Windows.Forms.DialogResult.OK)
                {

                    // Used as the first cutting depth; the rapid approach goes to 5 above it.
                    double Tuika9 = double.Parse(myForm.testData1);

                    // Lower bound of the depth loop: passes continue while the current depth is at
                    // or above it.
                    double Tuika10 = double.Parse(myForm.testData2);

                    // Added to the depth after each pass, so it must be negative, as checked
                    // below.
                    double Tuika11 = double.Parse(myForm.testData3);

                    // The dialog value is a diameter, so 20 gives a radius of 10, which is used
                    // both as the X offset of the approach point and as the arc center offset.
                    double holeRadius = double.Parse(myForm.testData4) / 2;


                    double compensationChoice = double.Parse(myForm.testData5);

                    double offsetChoice = double.Parse(myForm.testData6);


                    // Written as the S word with no decimals, so 1200.7 prints as S1201.
                    Tuika7 = double.Parse(myForm.testData7);

                    // Written as the F word with the same whole-number formatting.
                    Tuika8 = double.Parse(myForm.testData8);
                    myForm.Dispose();
                    // A zero or positive step would never lower the depth, so a start at or below
                    // the end would loop forever; returning here prevents that before any file is
                    // touched.
                    if (Tuika11 >= 0) { ed.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します"); return; }

                    if (compensationChoice == 1) { compensationCode = "G40"; }
                    if (compensationChoice == 2) { compensationCode = "G41"; }
                    if (compensationChoice == 3) { compensationCode = "G42"; }

                    if (offsetChoice == 1) { offsetWord = "D1"; }
                    if (offsetChoice == 2) { offsetWord = "D2"; }
                    if (offsetChoice == 3) { offsetWord = ""; }

                    // The name is used for the overwrite check before the prompt status is tested;
                    // a cancelled prompt reaches the status check below and ends there.
                    PromptFileNameResult PrPObjToPolResult = ed.GetFileNameForOpen("ファイルを選択");
                    ed.WriteMessage("\nﾌｧｲﾙ名： {0}", PrPObjToPolResult.StringResult);
                    overwriteDialog.testData111= PrPObjToPolResult.StringResult;
                    // Cancel on the confirmation dialog ends the command before anything is
                    // written; any other result lets the file be overwritten.
                    if (System.IO.File.Exists(PrPObjToPolResult.StringResult) == true)
                    {
                        if (GrxCAD.ApplicationServices.Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
                        {
                            overwriteDialog.Dispose();
                            ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                            return;
                        }
                        overwriteDialog.Dispose();
                    }

                    if (PrPObjToPolResult.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", PrPObjToPolResult.Status);
                        PromptSelectionResult PrPObjToPolSelectionResult = ed.SelectImplied();
                        PromptSelectionOptions PrPObjToPolSelOpts = new PromptSelectionOptions();
                        PrPObjToPolSelOpts.MessageForAdding = "\n座標表を選択: ";
                        PrPObjToPolSelectionResult = ed.GetSelection(PrPObjToPolSelOpts);

                        // A successful text selection uses table mode; any other status, such as
                        // pressing Enter without selecting, switches to picking an origin and one
                        // center.
                        if (PrPObjToPolSelectionResult.Status == PromptStatus.OK)
                        {

                            // Used only for reading the selected objects, and closed before the
                            // file is written.
                            Transaction tr = doc.TransactionManager.StartTransaction();

                            foreach (ObjectId ObId in PrPObjToPolSelectionResult.Value.GetObjectIds())
                            {
                                DBObject dbobj = tr.GetObject(ObId, OpenMode.ForRead);  // オブジェクトを読み込む
                                Entity tmpEnt = (Entity)dbobj;   // Entity へキャストする
                                Point3dCollection entAP = new Point3dCollection();
                                tmpEnt.GetStretchPoints(entAP);     // ステッチポイントを得る

                                // Class型の値をキャストする


                                DBText zisen = dbobj as DBText;
                                // Non-text entities are skipped, so only single-line text
                                // contributes rows.
                                if (zisen != null)// 文字である場合
                                {


                                    // TextListに文字列を追加し続けます
                                    TextList.Add(zisen.TextString);
                                }



                            }


                            // コレクションの順番が逆になってたので
                            TextList.Reverse();

                            // A row qualifies only if it has a period after its first character
                            // and a run of at least six spaces; other text is ignored.
                            foreach (String xy in TextList)
                            {

                                if (xy.IndexOf(".") > 0 && xy.IndexOf("     ") > 0 && xy.IndexOf("      ") > 0)
                                {
                                    Tuika46 = Tuika46 + 1;
                                    XYListHantei.Add(xy);
                                }



                            }

                            // トランザクションをコミットします
                            tr.Commit();
                            // Disposing here releases the read-only transaction before the long
                            // file write.
                            tr.Dispose();

                            // Creates or truncates the chosen file, so a failed run can leave a
                            // partial program.
                            using (StreamWriter sr = new StreamWriter(PrPObjToPolResult.StringResult))
                            {
                                // Header: absolute mode, current position set as X0 Y0 Z100,
                                // spindle speed, spindle on clockwise, coolant on, feed, then
                                // rapid mode.
                                sr.WriteLine("%");
                                sr.WriteLine("G90");
                                sr.WriteLine("G92X0.000Y0.000Z100.000");
                                sr.WriteLine("S{0:0}", Tuika7);
                                sr.WriteLine("M03");
                                sr.WriteLine("M08");
                                sr.WriteLine("F{0:0}", Tuika8);
                                sr.WriteLine("G00");

                                // Each qualifying row becomes one hole, in the order of the
                                // reversed text list.
                                foreach (String xy in XYListHantei)
                                {
                                    // Characters 7 to 15 of the row are read as X and everything
                                    // from character 17 as Y, so every row must be long enough and
                                    // numeric in those ranges or parsing throws.
                                    sr.WriteLine("X{0:0.000}Y{1:0.000}", double.Parse(xy.Substring(7, 9)), double.Parse(xy.Substring(17)));
                                    // Rapid move to 5 above the start depth before cutting begins.
                                    sr.WriteLine("Z{0:0.000}", Tuika9 + 5);
                                    Tuika15 = Tuika9;
                                    // Reset for each hole, so every hole can get its own final
                                    // clamped pass.
                                    int holeClampDone = 0;
                                    // The loop runs while the current Z is at or above the end
                                    // depth, adding the step after each pass. The step must be
                                    // negative (checked after the dialog), a step that would pass
                                    // the end depth is clamped to it once, and a start shallower
                                    // than the end writes no passes.
                                    while (Tuika15 >= Tuika10)
                                    {
                                        sr.WriteLine("G01Z{0:0.000}", Tuika15);
                                        // Moves to the point one radius in +X from the center with
                                        // the chosen compensation and offset word; for a center at
                                        // X50 with radius 10 this is X60.
                                        sr.WriteLine(compensationCode + "G01X{0:0.000}Y{1:0.000}" + offsetWord, holeRadius + double.Parse(xy.Substring(7, 9)), double.Parse(xy.Substring(17)));
                                        sr.WriteLine("G03I{0:0.000}J0.000", holeRadius * -1);
                                        sr.WriteLine("G40");
                                        // Compensation is cancelled first, then the tool returns
                                        // to the center for the next depth.
                                        sr.WriteLine("G01X{0:0.000}Y{1:0.000}", double.Parse(xy.Substring(7, 9)), double.Parse(xy.Substring(17)));

                                        Tuika15 = Tuika15 + Tuika11;
                                        // Trace with start 0, end -5 and step -2: passes run at 0,
                                        // -2 and -4; then -6 is clamped to -5 for one more pass,
                                        // and the following -7 ends the loop.
                                        if (Tuika15 < Tuika10 && Tuika15 - Tuika11 > Tuika10 && holeClampDone == 0) { Tuika15 = Tuika10; holeClampDone = 1; }




                                    }
                                    // Retract after each hole before the rapid move to the next
                                    // center.
                                    sr.WriteLine("G00Z100.000");
                                }
                                // Footer: return to the origin, spindle stop, coolant off and
                                // program end.
                                sr.WriteLine("X0.000Y0.000");
                                sr.WriteLine("M05");
                                sr.WriteLine("M09");
                                sr.WriteLine("M30");
                                sr.WriteLine("%");


                                sr.Close();
                            }




                        }

                        else
                        {
                            // The origin picked here is subtracted from the center point below, so
                            // all output coordinates are relative to it.
                            PromptPointOptions PrPObjToPolOpt1 = new PromptPointOptions("\n原点ポイント: ");
                            PromptPointResult PrPObjToPolResult1 = ed.GetPoint(PrPObjToPolOpt1);

                            if (PrPObjToPolResult1.Status == PromptStatus.OK)
                            {
                                ed.WriteMessage("\nX{0, 0:F3}" +
                                      "Y{1, 0:F3}Z{2, 0:F3}",
                                      PrPObjToPolResult1.Value.X,
                                      PrPObjToPolResult1.Value.Y,
                                      PrPObjToPolResult1.Value.Z);

                                // The buffer holds the TEXT command name, the picked point, the
                                // values 5 and 0, and the string O, and is handed to acedCmd to
                                // place that marker at the origin.
                                using (ResultBuffer rb = new ResultBuffer())
                                {
                                    rb.Add(new TypedValue((int)LispDataType.Text, "text"));

                                    // 座標を表示
                                    rb.Add(new TypedValue((int)LispDataType.Point2d,
                                          new Point2d(PrPObjToPolResult1.Value.X, PrPObjToPolResult1.Value.Y)));

                                    // キーボードから文字を入力するための操作
                                    rb.Add(new TypedValue((int)LispDataType.Double, 5));
                                    rb.Add(new TypedValue((int)LispDataType.Double, 0));

                                    // 大文字「O」を表示する
                                    rb.Add(new TypedValue((int)LispDataType.Text, "O"));
                                    acedCmd(rb.ResbufObject);
                                }
                            }
                            else
                            {
                                ed.WriteMessage("\nステータス {0}", PrPObjToPolResult1.Status);

                                return;
                            }




                            // A value of 0 starts the tool at the circle center; any other value
                            // is the clearance beyond the circle edge in +X.
                            PromptDoubleOptions PropCircleRadiusOpts6 = new PromptDoubleOptions("\nｱﾌﾟﾛｰﾁ方向は < 円中心--0 or 円周外から離す量入力 >:");


                            PromptDoubleResult idRes6 = ed.GetDouble(PropCircleRadiusOpts6);

                            if (idRes6.Status == PromptStatus.OK)
                            {
                                ed.WriteMessage("\nｱﾌﾟﾛｰﾁ方向は {0} です" , idRes6.Value);

                            }
                            else
                            {
                                ed.WriteMessage("\nステータス {0}", idRes6.Status);

                                return;
                            }



                            PromptPointOptions PrPObjToPolOpt7 = new PromptPointOptions("\n円中心ポイント: ");


                            PromptPointResult PrPObjToPolResut7 = ed.GetPoint(PrPObjToPolOpt7);

                            if (PrPObjToPolResut7.Status == PromptStatus.OK)
                            {
                                // Shows the center relative to the origin, which are the X and Y
                                // values written to the file.
                                ed.WriteMessage("\nX{0, 0:F3}" +
                                      "Y{1, 0:F3}Z{2, 0:F3}",
                                      PrPObjToPolResut7.Value.X - PrPObjToPolResult1.Value.X,
                                      PrPObjToPolResut7.Value.Y - PrPObjToPolResult1.Value.Y,
                                      PrPObjToPolResut7.Value.Z);
                            }
                            else
                            {
                                ed.WriteMessage("\nステータス {0}", PrPObjToPolResut7.Status);

                                return;
                            }


                            using (StreamWriter sr = new StreamWriter(PrPObjToPolResult.StringResult))
                            {
                                sr.WriteLine("%");
                                sr.WriteLine("G90");
                                sr.WriteLine("G92X0.000Y0.000Z100.000");
                                sr.WriteLine("S{0:0}", Tuika7);
                                sr.WriteLine("M03");
                                sr.WriteLine("M08");
                                sr.WriteLine("F{0:0}", Tuika8);
                                sr.WriteLine("G00");

                                // Start position: for a center at relative X100 Y50 with radius 10
                                // and clearance 3, this is X113 Y50; with 0 it is X100 Y50.
                                if (idRes6.Value == 0)
                                {
                                    sr.WriteLine("X{0:0.000}Y{1:0.000}", PrPObjToPolResut7.Value.X - PrPObjToPolResult1.Value.X, PrPObjToPolResut7.Value.Y - PrPObjToPolResult1.Value.Y);
                                }
                                else
                                {
                                    sr.WriteLine("X{0:0.000}Y{1:0.000}", idRes6.Value + holeRadius + PrPObjToPolResut7.Value.X - PrPObjToPolResult1.Value.X, PrPObjToPolResut7.Value.Y - PrPObjToPolResult1.Value.Y);
                                }

                                // The same rapid approach as table mode, 5 above the start depth.
                                sr.WriteLine("Z{0:0.000}", Tuika9 + 5);
                                Tuika15 = Tuika9;
                                while (Tuika15 >= Tuika10)
                                {
                                    sr.WriteLine("G01Z{0:0.000}", Tuika15);
                                    // Always moves to one radius in +X from the center; from an
                                    // outside start this is a move inward by the clearance.
                                    sr.WriteLine(compensationCode + "G01X{0:0.000}Y{1:0.000}" + offsetWord, holeRadius + PrPObjToPolResut7.Value.X - PrPObjToPolResult1.Value.X, PrPObjToPolResut7.Value.Y - PrPObjToPolResult1.Value.Y);
                                    // Starting from the center gives a counterclockwise G03
                                    // circle, and starting from outside gives a clockwise G02
                                    // circle; both then return to the position the tool started
                                    // from.
                                    if (idRes6.Value == 0)
                                    {
                                        sr.WriteLine("G03I{0:0.000}J0.000", holeRadius * -1);
                                        sr.WriteLine("G40");
                                        sr.WriteLine("X{0:0.000}Y{1:0.000}", PrPObjToPolResut7.Value.X - PrPObjToPolResult1.Value.X, PrPObjToPolResut7.Value.Y - PrPObjToPolResult1.Value.Y);
                                    }
                                    else
                                    {
                                        sr.WriteLine("G02I{0:0.000}J0.000", holeRadius * -1);
                                        sr.WriteLine("G40");
                                        sr.WriteLine("X{0:0.000}Y{1:0.000}", idRes6.Value + holeRadius + PrPObjToPolResut7.Value.X - PrPObjToPolResult1.Value.X, PrPObjToPolResut7.Value.Y - PrPObjToPolResult1.Value.Y);
                                    }

                                    Tuika15 = Tuika15 + Tuika11;

                                    // As in table mode, a step that would pass the end depth is
                                    // clamped to it once, so the last pass lands exactly on the
                                    // end depth. The flag stops this clamp from repeating, and the
                                    // next step then ends the loop.
                                    if (Tuika15 < Tuika10 && Tuika15 - Tuika11 > Tuika10 && clampDone == 0) 
                                    {
                                        Tuika15 = Tuika10;
                                        clampDone = 1;
                                    }


                                }
                                // A single retract, since this mode mills only one hole.
                                sr.WriteLine("G00Z100.000");
                                sr.WriteLine("X0.000Y0.000");
                                sr.WriteLine("M05");
                                sr.WriteLine("M09");
                                sr.WriteLine("M30");
                                sr.WriteLine("%");

                                sr.Close();
                            }
                        }





                    }

                    else

                    {
                        // Reached when the file prompt is not OK; nothing is written.
                        ed.WriteMessage("\nステータス {0}", PrPObjToPolResult.Status);
                        return;

                    }







                }
                // Printed after either mode finishes, or after the parameter dialog is cancelled.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-ANA3");
                ed.WriteMessage("\n終了します");







            }
            else
            {
                // Shown when the current year and month matched neither comparison; no dialog
                // opens and no file is written.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");

            }


        }



    }

}
