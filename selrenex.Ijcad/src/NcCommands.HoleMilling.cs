/*
 * Generates a G-code text file for milling round holes, and runs as the NC-ANA3 command. A
 * parameter dialog supplies the depths, the step, the hole diameter, the cutter compensation, the
 * spindle speed and the feed. The user then names the output file and confirms overwriting it if
 * it already exists. If drawing texts are selected, each qualifying text row is read as one hole's
 * X and Y, and every hole gets the same series of depth passes. Otherwise the user picks an
 * origin, an approach distance and one circle center, and a single hole is written relative to
 * that origin. Each pass feeds down, moves onto the circle with the chosen compensation, cuts a
 * full circle and returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.Windows;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.Geometry;
using Itjp.Ijcad.EditorInput;
using Application = Itjp.Ijcad.ApplicationServices.Application;
using static Itjp.Ijcad.ApplicationServices.Application;

using System.IO;
using System.Windows.Forms;

namespace selrenex
{
    public partial class NcCommands : Form1
    {
        /// <summary>
        /// Registers the method so that typing NC-ANA3 in the editor runs it against the active
        /// document.
        /// </summary>
        [CommandMethod("NC-ANA3")]
        public void GenerateHoleMilling()
        {
            // Form4 collects the milling parameters as strings, and Form6 is shown only when the
            // chosen output file already exists.
            Form4 test1 = new Form4();
            Form6 overwriteDialog = new Form6();

            // The database and editor of the active document are used for the prompts, for reading
            // the selected texts and for drawing the origin marker.
            Itjp.Ijcad.ApplicationServices.Document doc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;

            // List1 receives every selected text string, and List2 keeps only the rows that look
            // like coordinate lines.
            List<string> List1 = new List<string>();
            List<string> List2 = new List<string>();
            List<string> List3 = new List<string>();

            DateTime AppDateNow1 = System.DateTime.Now;
            int iYear = AppDateNow1.Year;

            int i15 = 0;
            int iMonth = AppDateNow1.Month;
            // F_start holds the Z depth of the current pass, and clampDone marks that the manual
            // branch has already made its extra pass at the final depth.
            double F_start = 0;
            double clampDone = 0;
            string compensationCode = "";
            string offsetWord = "";
            // F_CK decides whether the command may run. It becomes 1 only when the current year
            // and month match one of the hard-coded pairs below; in every other case only a
            // message box is shown.
            int F_CK = 0;

            if (iYear == 2025 && iMonth == 1 && F_CK == 0) { F_CK = 1; }
            if (iYear == 2025 && iMonth == 2 && F_CK == 0) { F_CK = 1; }

            if (F_CK == 1)
            {
                editor.WriteMessage("\n穴のミーリング加工プログラム");

                if (Application.ShowModalDialog(test1) == DialogResult.OK)
                {
                    // ddd1 is the first pass depth, ddd2 the final depth and ddd3 the step.
                    // Double.Parse throws on text that is not a number, which ends the command
                    // with an exception.
                    double ddd1 = Double.Parse(test1.testData1);
                    double ddd2 = Double.Parse(test1.testData2);
                    double ddd3 = Double.Parse(test1.testData3);
                    // The dialog value is halved, so holeRadius is the radius used for every offset and
                    // arc. For example, an entry of 10 gives holeRadius = 5.
                    double holeRadius = Double.Parse(test1.testData4) / 2;
                    double compensationChoice = Double.Parse(test1.testData5);
                    double offsetChoice = Double.Parse(test1.testData6);
                    // ddd7 is written as the spindle speed (S) and ddd8 as the feed rate (F).
                    double ddd7 = Double.Parse(test1.testData7);
                    double ddd8 = Double.Parse(test1.testData8);
                    test1.Dispose();
                    // A zero or positive step would never bring the depth below ddd2, so the pass
                    // loops would never end; the command stops here instead.
                    if (ddd3 >= 0) { editor.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します"); return; }
                    // Only the codes 1 to 3 are mapped. Any other value leaves compensationCode empty, so no
                    // compensation word is written.
                    if (compensationChoice == 1) { compensationCode = "G40"; }
                    if (compensationChoice == 2) { compensationCode = "G41"; }
                    if (compensationChoice == 3) { compensationCode = "G42"; }
                    // Code 3, or any unmapped value, leaves offsetWord empty, so no offset number is added
                    // to the compensation line.
                    if (offsetChoice == 1) { offsetWord = "D1"; }
                    if (offsetChoice == 2) { offsetWord = "D2"; }
                    if (offsetChoice == 3) { offsetWord = ""; }

                    var promptFileNameResult = editor.GetFileNameForOpen("ファイルを選択");
                    editor.WriteMessage("\nﾌｧｲﾙ名： {0}", promptFileNameResult.StringResult);
                    // The chosen path is handed to Form6 so the overwrite confirmation can show
                    // it.
                    overwriteDialog.testData111 = promptFileNameResult.StringResult;

                    // The confirmation is shown only for an existing file, and Cancel ends the
                    // command before anything is written.
                    if (File.Exists(promptFileNameResult.StringResult))
                    {
                        DialogResult result = Application.ShowModalDialog(overwriteDialog);
                        overwriteDialog.Dispose();
                        if (result == DialogResult.Cancel)
                        {
                            editor.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                            return;
                        }
                    }

                    //***************** 座標表を使用する場合 
                    if (promptFileNameResult.Status == PromptStatus.OK)
                    {
                        editor.WriteMessage("\nステータス {0}", promptFileNameResult.Status);

                        //**　光学複合体の座標表を使用
                        PromptSelectionResult result = editor.SelectImplied();

                        PromptSelectionOptions pso = new PromptSelectionOptions();
                        pso.MessageForAdding = "\n座標表を選択: ";
                        // A successful selection uses the coordinate table; a failed or empty
                        // selection falls through to the manual point-picking branch.
                        result = editor.GetSelection(pso);

                        if (result.Status == PromptStatus.OK)
                        {
                            // The transaction is used only to read the selected texts, and it is
                            // committed once List2 has been built.
                            Transaction trans = doc.TransactionManager.StartTransaction();

                            // Get the selected objects
                            ObjectId[] idArray = result.Value.GetObjectIds();
                            foreach (ObjectId oneObject in idArray)
                            {
                                var entity1 = trans.GetObject(oneObject, OpenMode.ForRead);

                                Entity ent = (Entity)entity1;

                                Point3dCollection ptsCol = new Point3dCollection();
                                ent.GetStretchPoints(ptsCol);

                                // Only DBText objects contribute strings, and any other selected
                                // entity is skipped.
                                Itjp.Ijcad.DatabaseServices.DBText text = entity1 as Itjp.Ijcad.DatabaseServices.DBText;
                                if (text != null)
                                {
                                    List1.Add(text.TextString);
                                }
                            }
                            // Reversing the list means the holes are written in the opposite order
                            // to the one returned by the selection.
                            List1.Reverse();

                            foreach (string buffer in List1)
                            {
                                // A row is kept only if it has a period and a run of six spaces
                                // after its first character (which also contains the five-space
                                // run). Rows without them, such as headers, are dropped.
                                if (buffer.IndexOf(".") > 0 && buffer.IndexOf("     ") > 0 && buffer.IndexOf("      ") > 0)
                                {
                                    i15 = i15 + 1;
                                    List2.Add(buffer);
                                }
                            }

                            trans.Commit();
                            trans.Dispose();

                            //***************** 以下データ表データ出力
                            F_start = 0;

                            using (StreamWriter Outfile = new StreamWriter(promptFileNameResult.StringResult))
                            {
                                // Program header: absolute mode (G90), and G92 declares the
                                // current tool position as X0 Y0 Z100, so the tool must start 100
                                // above the work origin. S{0:0} rounds the speed to a whole
                                // number, for example 1500.6 gives S1501. It is followed by
                                // spindle on (M03), coolant on (M08), the feed and rapid mode.
                                Outfile.WriteLine("%");
                                Outfile.WriteLine("G90");
                                Outfile.WriteLine("G92X0.000Y0.000Z100.000");
                                Outfile.WriteLine("S{0:0}", ddd7);
                                Outfile.WriteLine("M03");
                                Outfile.WriteLine("M08");
                                Outfile.WriteLine("F{0:0}", ddd8);
                                Outfile.WriteLine("G00");

                                foreach (string buffer in List2)
                                {
                                    // Fixed columns give the coordinates: characters 7 to 15 are X
                                    // and everything from 17 is Y. A row shorter than that throws
                                    // in Substring, and non-numeric text throws in double.Parse.
                                    Outfile.WriteLine("X{0:0.000}Y{1:0.000}", double.Parse(buffer.Substring(7, 9)), double.Parse(buffer.Substring(17)));
                                    // Rapid to 5 above the first pass depth before the feeding
                                    // passes begin.
                                    Outfile.WriteLine("Z{0:0.000}", ddd1 + 5);
                                    F_start = ddd1;
                                    // The flag is reset for each hole, so every hole can get its
                                    // own extra pass at the final depth.
                                    double holeClampDone = 0;

                                    // ddd3 is added once per pass, and passes continue while the
                                    // depth is still at or above ddd2. For example, ddd1 = 0, ddd2
                                    // = -3 and ddd3 = -1 give passes at Z 0, -1, -2 and -3. A step
                                    // that jumps past ddd2 gets one extra pass at exactly ddd2.
                                    while (F_start >= ddd2)
                                    {
                                        Outfile.WriteLine("G01Z{0:0.000}", F_start);
                                        // The tool moves one radius in +X from the center,
                                        // applying the chosen compensation word. With center X10
                                        // Y20 and radius 5 the line is G01X15.000Y20.000, and the
                                        // following G03 with I-5.000 cuts a full counter-clockwise
                                        // circle around X10 Y20.
                                        Outfile.WriteLine(compensationCode + "G01X{0:0.000}Y{1:0.000}" + offsetWord, holeRadius + double.Parse(buffer.Substring(7, 9)), double.Parse(buffer.Substring(17)));
                                        Outfile.WriteLine("G03I{0:0.000}J0.000", holeRadius * -1);
                                        Outfile.WriteLine("G40");
                                        // After compensation is cancelled the tool returns to the
                                        // center, so the next pass plunges from the middle of the
                                        // hole.
                                        Outfile.WriteLine("G01X{0:0.000}Y{1:0.000}", double.Parse(buffer.Substring(7, 9)), double.Parse(buffer.Substring(17)));
                                        //***************** 切削部分　以上
                                        F_start = F_start + ddd3;
                                        // F_start - ddd3 > ddd2 means the previous pass was
                                        // strictly above the final depth, so a pass that landed
                                        // exactly on ddd2 gets no duplicate. For example, ddd1 =
                                        // 0, ddd2 = -3 and ddd3 = -2 go 0, -2, then -4 is clamped
                                        // to -3, and the next step to -5 ends the loop.
                                        if (F_start < ddd2 && F_start - ddd3 > ddd2 && holeClampDone == 0) { F_start = ddd2; holeClampDone = 1; }
                                    }

                                    // Each hole ends with a rapid retract to Z100, the height
                                    // declared by G92, before the rapid move to the next hole's X
                                    // and Y.
                                    Outfile.WriteLine("G00Z100.000");
                                    //***************** 切削部分　最後の安全高さ設定
                                }

                                // Program end: return to the origin, spindle off (M05), coolant
                                // off (M09) and end of program (M30), followed by the closing
                                // percent line.
                                Outfile.WriteLine("X0.000Y0.000");
                                Outfile.WriteLine("M05");
                                Outfile.WriteLine("M09");
                                Outfile.WriteLine("M30");
                                Outfile.WriteLine("%");
                                Outfile.Close();
                            }
                        }

                        else
                        //***************** 選択表で値を入力する場合
                        {
                            PromptPointOptions OpPoint;
                            PromptPointResult reOpPoint;

                            PromptDoubleOptions OpPlunge;
                            PromptDoubleResult reOpPlunge;
                            PromptPointOptions OpPointC;
                            PromptPointResult reOpPointC;


                            // Every coordinate written in this branch is the picked point
                            // subtracted from the origin, so the picked origin becomes program
                            // zero.
                            OpPoint = new PromptPointOptions("\n原点ポイント: ");
                            reOpPoint = editor.GetPoint(OpPoint);

                            if (reOpPoint.Status == PromptStatus.OK)
                            {
                                editor.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", reOpPoint.Value.X, reOpPoint.Value.Y, reOpPoint.Value.Z);
                                // The buffer holds the arguments for a text command, so a letter O
                                // with height 5 and rotation 0 is placed at the origin as a
                                // visible marker.
                                using (ResultBuffer workBuffer = new ResultBuffer())
                                {
                                    workBuffer.Add(new TypedValue((int)LispDataType.Text, "text"));
                                    workBuffer.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(reOpPoint.Value.X, reOpPoint.Value.Y)));
                                    workBuffer.Add(new TypedValue((int)LispDataType.Double, 5)); // height
                                    workBuffer.Add(new TypedValue((int)LispDataType.Double, 0)); // rotation
                                    workBuffer.Add(new TypedValue((int)LispDataType.Text, "O"));
                                    acedCmd(workBuffer.ResbufObject);
                                }
                            }
                            else
                            {
                                editor.WriteMessage("\nステータス {0}", reOpPoint.Status);
                                return;
                            }

                            // Zero starts the cut at the circle center. Any other value is the
                            // distance outside the circle, measured in +X from the edge, where the
                            // tool enters and returns.
                            OpPlunge = new PromptDoubleOptions("\nｱﾌﾟﾛｰﾁ方向は < 円中心--0 or 円周外から離す量入力 >:");
                            reOpPlunge = editor.GetDouble(OpPlunge);

                            if (reOpPlunge.Status == PromptStatus.OK)
                            {
                                editor.WriteMessage("\nｱﾌﾟﾛｰﾁ方向は {0} です", reOpPlunge.Value);
                            }
                            else
                            {
                                editor.WriteMessage("\nステータス {0}", reOpPlunge.Status);
                                return;
                            }

                            OpPointC = new PromptPointOptions("\n円中心ポイント: ");
                            reOpPointC = editor.GetPoint(OpPointC);

                            if (reOpPointC.Status == PromptStatus.OK)
                            {
                                // The center is echoed relative to the origin in X and Y, while Z
                                // is printed as picked.
                                editor.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", reOpPointC.Value.X - reOpPoint.Value.X, reOpPointC.Value.Y - reOpPoint.Value.Y, reOpPointC.Value.Z);
                            }
                            else
                            {
                                editor.WriteMessage("\nステータス {0}", reOpPointC.Status);
                                return;
                            }

                            F_start = 0;

                            using (StreamWriter Outfile = new StreamWriter(promptFileNameResult.StringResult))
                            {
                                Outfile.WriteLine("%");
                                Outfile.WriteLine("G90");
                                Outfile.WriteLine("G92X0.000Y0.000Z100.000");
                                Outfile.WriteLine("S{0:0}", ddd7);
                                Outfile.WriteLine("M03");
                                Outfile.WriteLine("M08");
                                Outfile.WriteLine("F{0:0}", ddd8);
                                Outfile.WriteLine("G00");
                                // Sets the start position. For example, a center offset of (10,
                                // 20) with radius 5 and approach 3 gives a start at
                                // X18.000Y20.000; approach 0 gives X10.000Y20.000.
                                if (reOpPlunge.Value == 0)
                                    Outfile.WriteLine("X{0:0.000}Y{1:0.000}", reOpPointC.Value.X - reOpPoint.Value.X, reOpPointC.Value.Y - reOpPoint.Value.Y);
                                else
                                    Outfile.WriteLine("X{0:0.000}Y{1:0.000}", reOpPlunge.Value + holeRadius + (reOpPointC.Value.X - reOpPoint.Value.X), reOpPointC.Value.Y - reOpPoint.Value.Y);
                                Outfile.WriteLine("Z{0:0.000}", ddd1 + 5);

                                F_start = ddd1;
                                while (F_start >= ddd2)
                                {
                                    Outfile.WriteLine("G01Z{0:0.000}", F_start);
                                    Outfile.WriteLine(compensationCode + "G01X{0:0.000}Y{1:0.000}" + offsetWord, holeRadius + (reOpPointC.Value.X - reOpPoint.Value.X), reOpPointC.Value.Y - reOpPoint.Value.Y);

                                    // Starting from the center gives a counter-clockwise circle
                                    // (G03) and a return to the center. Starting from outside
                                    // gives a clockwise circle (G02) and a return to the outside
                                    // approach point.
                                    if (reOpPlunge.Value == 0)
                                    {
                                        Outfile.WriteLine("G03I{0:0.000}J0.000", holeRadius * -1);
                                        Outfile.WriteLine("G40");
                                        Outfile.WriteLine("X{0:0.000}Y{1:0.000}", reOpPointC.Value.X - reOpPoint.Value.X, reOpPointC.Value.Y - reOpPoint.Value.Y);
                                    }
                                    else
                                    {
                                        Outfile.WriteLine("G02I{0:0.000}J0.000", holeRadius * -1);
                                        Outfile.WriteLine("G40");
                                        Outfile.WriteLine("X{0:0.000}Y{1:0.000}", reOpPlunge.Value + holeRadius + (reOpPointC.Value.X - reOpPoint.Value.X), reOpPointC.Value.Y - reOpPoint.Value.Y);
                                    }
                                    //***************** 切削部分　以上
                                    F_start = F_start + ddd3;
                                    // If a step jumps past ddd2, one extra pass is made at exactly
                                    // ddd2. clampDone allows this only once, so the next step ends the
                                    // loop. For example, ddd1 = 0, ddd2 = -3 and ddd3 = -2 give
                                    // passes at 0, -2 and -3.
                                    if (F_start < ddd2 && F_start - ddd3 > ddd2 && clampDone == 0) { F_start = ddd2; clampDone = 1; }
                                }
                                // Unlike the table branch, the retract and the move back to the
                                // origin happen once, after all passes of the single hole.
                                Outfile.WriteLine("G00Z100.000");
                                Outfile.WriteLine("X0.000Y0.000");
                                //***************** 切削部分　最後の安全高さ設定
                                Outfile.WriteLine("M05");
                                Outfile.WriteLine("M09");
                                Outfile.WriteLine("M30");
                                Outfile.WriteLine("%");
                                Outfile.Close();
                            }
                        }
                    }
                    else
                    //***************** ファイルが存在の確認
                    {
                        editor.WriteMessage("\nステータス {0}", promptFileNameResult.Status);
                        return;
                    }
                }
                // These closing messages follow both a completed run and a parameter dialog closed
                // without OK. The early returns above skip them.
                editor.WriteMessage("\n　");
                editor.WriteMessage("\n　");
                editor.WriteMessage("\nNC-ANA3");
                editor.WriteMessage("\n終了します");
            }
            else
            {
                // Reached when F_CK stayed 0; no dialogs, prompts or files are produced.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
            }
        }
    }
}
