/*
 * Two CAD commands share a plain text file that holds one process step per line. NC-ANA5 collects
 * the strings of selected single-line text entities, reverses their order, drops the first
 * character of each and writes them to a chosen file. NC-ANA4 reads such a file and places each
 * line as text below a picked point, with one character from a typed hole symbol put in front.
 * Both commands do their work only when the current year and month match one of two hard-coded
 * pairs; otherwise they show a message box. Prompt failures are reported on the command line and
 * end the command early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GrxCAD.DatabaseServices;
using GrxCAD.LayerManager;
using GrxCAD.Runtime;
using GrxCAD.ApplicationServices;
using GrxCAD.Geometry;
using GrxCAD.Colors;
using GrxCAD.GraphicsInterface;
using GrxCAD.EditorInput;
using System.Runtime;
using GrxCAD.Windows;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel.Design;

namespace selrenex
{
    public partial class CuttingPathPlugin:Form1
    {
        /// <summary>
        /// Reads a process file and inserts each of its lines as a text entry stacked below the
        /// picked point, using the hole symbol's character at index 4 as a prefix.
        /// </summary>
        [CommandMethod("NC-ANA4", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public static void InsertProcessTable()
        {
            int no = 0;
            string holeSymbolText = "";

            // Get the current document
            Document acDoc = GrxCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;

            //-----体験期限----------------------------
            DateTime today = DateTime.Now;


            int year = today.Year;
            int month = today.Month;


            // The flag becomes 1 when either year and month pair matches, and the whole command
            // body runs only in that case. The tmp == 0 tests make a second match harmless.
            int tmp = 0;

            if (year == 2025 && month == 1 && tmp == 0)
            { tmp = 1; }

            if (year == 2025 && month == 2 && tmp == 0)
            { tmp = 1; }


            if (tmp == 1)
            {
                //----------------------------------------------
                try
                {


                    //----ダイアログ表示-------------------
                    ed.WriteMessage("\n加工工程表の挿入プログラム");


                    // Ask the user to input a string
                    PromptResult pStrRes = ed.GetString("\n穴記号は:");

                    if (pStrRes.Status == GrxCAD.EditorInput.PromptStatus.OK)
                    {
                        // The stored value is the prompt result's ToString(), not StringResult.
                        // Its character at index 4 is read for every inserted line, so it must be
                        // at least five characters long.
                        holeSymbolText = pStrRes.ToString();
                        ed.WriteMessage("\n結果は {0} です", pStrRes.Status);

                    }

                    else

                    {
                        ed.WriteMessage("\nステータス {0}", pStrRes.Status);
                        return;
                    }

                    // Ask the user to input a point
                    PromptPointOptions pPtOptions = new PromptPointOptions("\n挿入位置を指示: ");
                    PromptPointResult pPtRes = ed.GetPoint(pPtOptions);
                    if (pPtRes.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", pPtRes.Status);
                        return;
                    }

                    // Ask the user to input a string
                    PromptFileNameResult pStr2Res = ed.GetFileNameForOpen("挿入加工工程を選択");
                    if (pStr2Res.Status == PromptStatus.OK)
                    {
                        // If the chosen file does not exist, nothing is inserted and control falls
                        // through to the closing messages.
                        if (System.IO.File.Exists(pStr2Res.StringResult))
                        {
                            using (StreamReader sr = new StreamReader(pStr2Res.StringResult))
                            {
                                no = 0;
                                string text;
                                {
                                    while ((text = sr.ReadLine()) != null)
                                    {
                                        // The base is the picked point with its Z dropped. It is
                                        // passed with 1.570795 and the current distance, which
                                        // drops by 10 for each line read.
                                        Point2d p2 = Polar2Points(new Point2d(pPtRes.Value.X, pPtRes.Value.Y),
                                            1.570795, (50 - no));
                                        // The buffer lists the command name "text", then the
                                        // computed point, 5, 0 and the prefixed line, in that
                                        // order, for acedCmd to consume.
                                        TypedValue[] values = {
                                new TypedValue((int) LispDataType.Text, "text"),
                                new TypedValue((int) LispDataType.Point2d, p2),
                                new TypedValue((int) LispDataType.Double, 5),
                                new TypedValue((int) LispDataType.Double, 0),
                                new TypedValue((int) LispDataType.Text, holeSymbolText[4].ToString() + text)
                            };
                                        using (ResultBuffer rb = new ResultBuffer(values))
                                        {
                                            // This runs once per file line, so empty lines still
                                            // produce a call that carries only the prefix
                                            // character.
                                            acedCmd(rb.ResbufObject);
                                        }
                                        no += 10;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pStr2Res.Status);
                        return;
                    }
                }
                catch (GrxCAD.Runtime.Exception exception)
                {
                    // Only GrxCAD runtime exceptions are caught. Others, such as an index error on
                    // a short hole symbol or a file read error, leave the command uncaught.
                    ed.WriteMessage(exception.Message);
                }



                // These closing messages print after a normal finish, a caught exception or a
                // missing file, but not after the early returns.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-ANA4");
                ed.WriteMessage("\n終了します");



            }
            else
            {
                MessageBox.Show("体験期限が過ぎました", "体験版");
            }
        }



        /// <summary>
        /// Writes the strings of selected text entities to a chosen file, one per line, in the
        /// format that NC-ANA4 reads back.
        /// </summary>
        [CommandMethod("NC-ANA5", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public static void RegisterProcessTable()
        {
            List<string> my_list_wk = new List<string>();
            // The form is created before the date check. It is disposed only on the path where the
            // dialog is shown.
            Form6 f6 = new Form6();


            // Get the current document
            Document acDoc = GrxCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;

            //-----体験期限----------------------------
            DateTime today = DateTime.Now;


            int year = today.Year;
            int month = today.Month;


            int tmp = 0;

            if (year == 2025 && month == 1 && tmp == 0)
            { tmp = 1; }

            if (year == 2025 && month == 2 && tmp == 0)
            { tmp = 1; }


            if (tmp == 1)
            {
                //----------------------------------------------
                try
                {

                    //----ダイアログ表示-------------------
                    ed.WriteMessage("\n加工工程表の登録プログラム");

                    //--------------------------

                    // Ask the user to input a string
                    PromptFileNameResult pStrRes = ed.GetFileNameForOpen("登録加工工程名を");
                    ed.WriteMessage("\nﾌｧｲﾙ名： {0}", pStrRes.StringResult);
                    // The form receives the file name before any check on the prompt status or on
                    // whether the file exists.
                    f6.testData111 = pStrRes.StringResult;
                    //---ﾌｧｲﾙが存在するならformを開く-----
                    if (System.IO.File.Exists(pStrRes.StringResult))
                    {
                        // The dialog appears only for an existing file, which StreamWriter would
                        // truncate. Cancel ends the command before the file is opened.
                        if (GrxCAD.ApplicationServices.Application.ShowModalDialog(f6) == System.Windows.Forms.DialogResult.Cancel)
                        {
                            f6.Dispose();
                            ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                            return;
                        }
                        f6.Dispose();
                    }
                    if (pStrRes.Status == PromptStatus.OK)
                    {
                        // The implied selection is immediately replaced by the GetSelection
                        // result, and only that result's status decides whether writing happens.
                        PromptSelectionResult acSSPrompt_1 = ed.SelectImplied();
                        PromptSelectionOptions pOptions_1 = new PromptSelectionOptions();
                        pOptions_1.MessageForAdding = "\n加工工程を選択: ";
                        acSSPrompt_1 = ed.GetSelection(pOptions_1);
                        if (acSSPrompt_1.Status != PromptStatus.OK)
                        {
                            ed.WriteMessage("\nステータス {0}", acSSPrompt_1.Status);
                            return;
                        }
                        // Opening the writer truncates or creates the file at once, so it is
                        // opened only after a confirmed selection.
                        using (StreamWriter sw = new StreamWriter(pStrRes.StringResult))
                        {

                            if (acSSPrompt_1.Status == PromptStatus.OK)
                            {

                                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                                {
                                    // Strings are gathered in selection order. Objects that are
                                    // not DBText are skipped, so multiline text contributes
                                    // nothing.
                                    foreach (ObjectId id in acSSPrompt_1.Value.GetObjectIds())
                                    {
                                        DBObject acEnt = acTrans.GetObject(id, OpenMode.ForRead);

                                        Entity ent = (Entity)acEnt;

                                        Point3dCollection pts = new Point3dCollection();
                                        ent.GetStretchPoints(pts);

                                        DBText dbText = acEnt as DBText;


                                        if (!(dbText == null))
                                        {
                                            my_list_wk.Add(dbText.TextString);

                                        }


                                    }//-------------文字列が入っているリストをリストを逆順にする-------
                                }
                                //-------------テキストファイルに書き込む-------
                                my_list_wk.Reverse();
                                // After the reversal, the last selected text is written first.
                                // Substring(1) strips the leading character, so "Adrill" becomes
                                // "drill", which is the position NC-ANA4 later fills with its
                                // prefix. Empty strings are written as empty lines.
                                foreach (string list_item in my_list_wk)
                                {
                                    // テキストファイルに書き込み
                                    string keyword1 = list_item.Length > 0 ? list_item.Substring(1) : list_item;
                                    sw.WriteLine(keyword1);
                                }


                            }
                            // The using block would also close the writer; closing here flushes
                            // the lines before the transaction scope and messages that follow.
                            sw.Close();//-------ファイルを閉じる
                        }


                    }

                }
                catch (GrxCAD.Runtime.Exception exception)
                {
                    ed.WriteMessage(exception.Message);
                }



                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-ANA5");
                ed.WriteMessage("\n終了します");



            }
            else
            {
                MessageBox.Show("体験期限が過ぎました", "体験版");
            }
        }//--------


    }//----public class CuttingPathPlugin:Form1 END--------

}//--------------
