/*
 * Three drawing commands that move machining process tables and NC subprogram data between
 * single-line text entities in the drawing and plain text files. NC-ANA5 writes the selected texts
 * to a file, each without its first character. NC-ANA4 reads such a file back and stacks one text
 * per line above a picked point, with one character of the entered hole symbol in front. NC-ANA1
 * combines a selected coordinate table, selected process rows and a tool condition file into one
 * NC data file: a main program of G65 lines ending in M30, then a block per tool that calls
 * coordinate subprograms with M98, then the O50xx coordinate subprograms. Each command first
 * compares the current year and month with fixed values and only shows an expired-trial message
 * box when they do not match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.Geometry;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.Colors;
using Itjp.Ijcad.EditorInput;
using Itjp.Ijcad.Publishing;
using Itjp.Ijcad.Windows;

using System.Windows.Forms;
using System.Text;

using System.IO;



using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;



namespace selrenex
{
    public partial class NcCommands : Form1
    {
        /// <summary>
        /// NC-ANA4 asks for a hole symbol, an insertion point and a process file, then sends each
        /// file line to acedCmd as text placed in a column above the point. Each line is prefixed
        /// with one character taken from the hole symbol.
        /// </summary>
        [Itjp.Ijcad.Runtime.CommandMethod("NC-ANA4", CommandFlags.UsePickSet | CommandFlags.Redraw)] //体験版24.08.19

        public static void InsertProcessTable()
        {
            // Assigned only when the string prompt returns OK; every other status returns before
            // the text is used.
            string holeSymbolText;
            Document doc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            //体験版20240819
            DateTime dt = DateTime.Now;
            // taiken becomes 1 only when the current year and month match one of the two checks
            // below. In any other month the whole command is replaced by the message box in the
            // else branch.
            int year = dt.Year;
            int month = dt.Month;
            int taiken = 0;
            if (year == 2025 && month == 1 & taiken == 0) { taiken = 1; }
            if (year == 2025 && month == 2 & taiken == 0) { taiken = 1; }
            if (taiken == 1)
            {
                // Only Itjp.Ijcad.Runtime.Exception is caught here. After it is reported, the
                // closing messages below are still written.
                try
                {
                    ed.WriteMessage("\n加工工程表の挿入プログラム");


                    ///////////////////////////////////////////////////////////////////////////////
                    ////S500i-123456-789   S1500T104.200
                    //穴記号と挿入位置を指示する
                    ///////////////////////////////////////////////////////////////////////
                    PromptResult pr = ed.GetString("\n穴記号は:");
                    // A cancelled or failed prompt returns at once, so the closing messages after
                    // the try are not written on this path.
                    if (pr.Status == PromptStatus.OK)
                    {
                        // The label below reads holeSymbolText[4], so the hole symbol entered here must give a
                        // string of at least five characters.
                        holeSymbolText = pr.ToString();
                        ed.WriteMessage("\n結果は {0} です", pr.Status);
                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pr.Status);
                        return;
                    }
                    PromptPointOptions ptop = new PromptPointOptions("\n挿入位置を指示: ");
                    // Only the X and Y of the picked point are used later; its Z is dropped when
                    // the Point2d is built.
                    PromptPointResult ptdata = ed.GetPoint(ptop);
                    if (ptdata.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", ptdata.Status);
                        return;
                    }

                    //工程をどのフォルダーから選択する＿Kniaインポート
                    PromptFileNameResult fipr = ed.GetFileNameForOpen("挿入加工工程を選択");
                    // If the chosen path does not exist, nothing is inserted and the command goes
                    // straight to its closing messages.
                    if (fipr.Status == PromptStatus.OK)
                    {
                        ///ファイルが存在するのか確認

                        if (System.IO.File.Exists(fipr.StringResult) == true)
                        {
                            // Each line of the file produces one text call, in file order, until
                            // ReadLine returns null at the end of the file.
                            using (StreamReader s
                           = new StreamReader(fipr.StringResult))
                            {
                                // Vertical offset step: it grows by 10 for each line read, so
                                // later lines are placed lower.
                                int ccount = 0;

                                string get1;
                                while ((get1 = s.ReadLine()) != null)
                                {
                                    //描き込む位置を決定
                                    Point2d pnt = Polar2Points(new Point2d(ptdata.Value.X, ptdata.Value.Y), 1.570795, 50 - ccount);
                                    using (ResultBuffer rb = new ResultBuffer())
                                    {
                                        // The buffer lists the command name first, then its
                                        // arguments in order: the computed point, the values 5 and
                                        // 0, and the text string.
                                        rb.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)LispDataType.Text, "text"));
                                        rb.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)LispDataType.Point2d, pnt));
                                        rb.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)LispDataType.Double, 5));
                                        rb.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)LispDataType.Double, 0));
                                        // A char plus a string concatenates as text, so the fifth
                                        // character of holeSymbolText comes before the file line.
                                        // NC-ANA5 drops exactly one leading character when it
                                        // writes texts back to a file.
                                        rb.Add(new Itjp.Ijcad.DatabaseServices.TypedValue((int)LispDataType.Text, holeSymbolText[4] + get1));

                                        // acedCmd is called once per file line, so every line goes
                                        // out in its own call with its own point.
                                        acedCmd(rb.ResbufObject);
                                    }
                                    // Advances the offset for the next line, for example 0, 10, 20
                                    // over the first three lines.
                                    ccount = ccount + 10;
                                    ///////////////////
                                }
                            }
                        }
                    }
                    else
                    {
                        // A cancelled file prompt returns without the closing messages.
                        ed.WriteMessage("\nステータス {0}", fipr.Status);
                        return;//不成立
                    }

                }
                catch (Itjp.Ijcad.Runtime.Exception ex)
                {
                    // Reports the runtime error and falls through to the closing messages.
                    ed.WriteMessage(ex.Message);
                }
                // Closing messages, written after a normal finish or a caught runtime error. The
                // early returns above skip them.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-ANA4");
                ed.WriteMessage("\n終了します");



            }
            else
            {
                // Shown outside the allowed months; no prompt, drawing change or file access
                // happens in that case.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");

            }




        }

        /// <summary>
        /// NC-ANA5 asks for a file name, confirms overwriting through Form6 when the file exists,
        /// then writes the selected DBText strings to it, one per line in reversed selection order,
        /// each without its first character.
        /// </summary>
        [Itjp.Ijcad.Runtime.CommandMethod("NC-ANA5", CommandFlags.UsePickSet | CommandFlags.Redraw)]

        public static void RegisterProcessTable()
        {

            // Collects the TextString of every selected DBText before anything is written.
            List<string> maker2 = new List<string>();

            // Created before the trial check. It is shown and disposed only when the chosen file
            // already exists.
            Form6 overwriteDialog = new Form6();

            Document doc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;



            //体験版20240819
            DateTime dt = DateTime.Now;
            int year = dt.Year;
            int month = dt.Month;
            int taiken = 0;
            if (year == 2025 && month == 1 & taiken == 0) { taiken = 1; }
            if (year == 2025 && month == 2 & taiken == 0) { taiken = 1; }
            if (taiken == 1)
            {
                try
                {
                    ed.WriteMessage("\n加工工程表の登録プログラム");

                    ///////////////////////////////////////////////////////////////////////////////
                    ////ファイルネームを指定
                    PromptFileNameResult fileResult = ed.GetFileNameForOpen("登録加工工程名を");
                    // The chosen path is echoed before its status is checked.
                    ed.WriteMessage("\nﾌｧｲﾙ名： {0}", fileResult.StringResult);

                    // The path is given to the dialog before it is shown.
                    overwriteDialog.testData111 = fileResult.StringResult;//フォーム６に代入



                    ///フォーム６表示朝のメッセージ出す
                    if (System.IO.File.Exists(fileResult.StringResult) == true)
                    {
                        // Cancel in the dialog stops the command before the file is opened, so the
                        // existing file stays unchanged. Any other result goes on.
                        if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(overwriteDialog) == DialogResult.Cancel)
                        {
                            overwriteDialog.Dispose();
                            ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                            return;
                        }
                        overwriteDialog.Dispose();
                    }





                    // The status is checked only after the overwrite dialog, so a cancelled file
                    // prompt ends here without a selection prompt.
                    if (fileResult.Status == PromptStatus.OK)//orrよければつづける
                    {
                        //開始宣言

                        ///////////////////////////PROGA1   メイン工程の登録
                        PromptSelectionResult pdata = ed.SelectImplied();   //本家
                        PromptSelectionOptions pp = new PromptSelectionOptions();

                        pp.MessageForAdding = "\n加工工程を選択: ";


                        // The explicit selection replaces the implied pick-first result obtained
                        // just above.
                        pdata = ed.GetSelection(pp);
                        // A non-OK selection returns before the StreamWriter is created, so the
                        // target file is not touched.
                        if (pdata.Status != PromptStatus.OK)
                        {
                            ed.WriteMessage("\nステータス {0}", pdata.Status);
                            return;
                        }
                        // StreamWriter on a path creates the file or replaces its content, which
                        // is why the overwrite dialog has to run first.
                        using (StreamWriter sw = new StreamWriter(fileResult.StringResult))
                        {

                            // Always true here, because every non-OK status has already returned
                            // above.
                            if (pdata.Status == PromptStatus.OK)
                            {
                                // Objects are opened for read only. The transaction is disposed
                                // without Commit, which is enough because nothing is changed.
                                Transaction tr = ed.Document.TransactionManager.StartTransaction();
                                ObjectId[] ppB = pdata.Value.GetObjectIds();
                                foreach (ObjectId pd in ppB)
                                {
                                    DBObject ob = tr.GetObject(pd, OpenMode.ForRead);
                                    Entity et = ob as Entity;
                                    Point3dCollection mpnt = new Point3dCollection();
                                    et.GetStretchPoints(mpnt);

                                    // Only single-line DBText entities are kept; every other
                                    // selected entity type is skipped.
                                    DBText text = ob as DBText;

                                    if (text != null)
                                    {
                                        maker2.Add(text.TextString);
                                        //TextAlignment = "S1000I-1234567-8901  M98 P8XXX"とこうなっている
                                    }
                                }
                                tr.Dispose();
                                // Texts are written in the reverse of the order the selection set
                                // returned them.
                                maker2.Reverse();


                                //更なる工程のファイル登録
                                foreach (string s in maker2)
                                {
                                    // Drops the first character, for example "AT3/Z-1.0" becomes
                                    // "T3/Z-1.0". An empty text is written as an empty line.
                                    string ss = s.Length > 0 ? s.Substring(1) : s;
                                    sw.WriteLine(ss);

                                }
                            }
                            // Closed explicitly inside the using block; the later Dispose has
                            // nothing left to flush.
                            sw.Close();

                        }
                    }
                }
                catch (Itjp.Ijcad.Runtime.Exception ex)
                {
                    // Reports the runtime error and continues to the closing messages.
                    ed.WriteMessage(ex.Message);
                }
                // Closing messages, skipped by the early returns above.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-ANA5");
                ed.WriteMessage("\n終了します");



            }
            else
            {
                // Shown outside the allowed months, and nothing else is done.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");

            }

        }

        //G65 P9118 Z±0.XXXXX T0XX K△△△ I1XX A2XX B3XXX--①②③④の場合
        //G65 P9118 Z±0.XXXXX T0XX K△△△ I1XX A2XX B3XXX D4XXXX --⑤の場合
        //D4XXXXの部分は任意のパラメータa~zを使用し記入する。b~\の選択はパレット上で任意に決定


        ///// PROJECT　３の変更データ/////

        ///体験版簡単に作るプログラム

        [Itjp.Ijcad.Runtime.CommandMethod("NC-ANA1", CommandFlags.UsePickSet | CommandFlags.Redraw)]

        public static void CreateSubprograms()
        {

            // NC-ANA1 builds an NC file from two text selections and a tool file. The overwrite
            // dialog is shown only when the output file already exists.
            Form6 overwriteDialog = new Form6();
            // i is reused as a loop counter, tool-group line counter and subprogram index. maker
            // first counts accepted process rows, then serves as an already-added flag for each
            // tool number.
            int i = 0, maker = 0;
            // Index i-1 gives the letter of coordinate subprogram O50i: A to Z for 1 to 26 and a
            // to z for 27 to 52, in the same order as the M98 letter table below.
            string code = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            // Holds the second line of the tool file, which is placed after "G65 " in every
            // main-program line.
            string macroCall = "";
            Document doc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            // Coordinate table rows from the first selection.
            List<string> list = new List<string>();
            // Process rows that pass the Z/T/./slash filter, in reversed selection order.
            List<string> list2 = new List<string>();
            // Every DBText string from the second selection, before filtering.
            List<string> maker2 = new List<string>();
            // Tool file lines from the third line on, read in consecutive groups of nine.
            List<string> toolRecordLines = new List<string>();
            // Tool numbers found in the process rows, each once, in ascending numeric order from 1
            // to 60.
            List<string> toolNumbers = new List<string>();

            //体験版20240819
            DateTime dt = DateTime.Now;
            int year = dt.Year;
            int month = dt.Month;
            int taiken = 0;
            if (year == 2025 && month == 1 & taiken == 0) { taiken = 1; }
            if (year == 2025 && month == 2 & taiken == 0) { taiken = 1; }

            // Outside the allowed months, only the expired message box is shown.
            if (taiken == 1)
            {
                try
                {
                    ed.WriteMessage("\nサブプログラム作成プログラム");

                    // First selection: the coordinate table rows. Each row must start with the
                    // hole symbol letter, hold X at characters 10–18 and Y from character 20 on
                    // (see the coordinate subprograms below).
                    PromptSelectionResult pdata = ed.SelectImplied();   //本家
                    PromptSelectionOptions pp = new PromptSelectionOptions();
                    pp.MessageForAdding = "\n座標表を選択: ";

                    pdata = ed.GetSelection(pp);
                    // A cancelled first selection does not stop the command. list stays empty, so
                    // each coordinate subprogram later holds only its O line and M99.
                    if (pdata.Status == PromptStatus.OK)
                    {
                        Transaction tr = ed.Document.TransactionManager.StartTransaction();
                        try
                        {
                            ObjectId[] ppB = pdata.Value.GetObjectIds();
                            foreach (ObjectId pd in ppB)
                            {
                                DBObject ob = tr.GetObject(pd, OpenMode.ForRead);
                                Entity et = ob as Entity;
                                Point3dCollection mpnt = new Point3dCollection();
                                et.GetStretchPoints(mpnt);

                                DBText text = ob as DBText;

                                if (text != null)
                                {
                                    list.Add(text.TextString);
                                }
                            }
                            // Reversed so the rows are in the reverse of the order the selection
                            // returned them.
                            list.Reverse();
                            // Nothing was modified; Commit just ends the read-only transaction
                            // normally.
                            tr.Commit();




                        }

                        catch (Itjp.Ijcad.Runtime.Exception ex)
                        {
                            // The runtime error is reported and the transaction aborted; the
                            // command still goes on to the second selection.
                            ed.WriteMessage(ex.Message);
                            tr.Abort();

                        }
                        finally
                        {
                            tr.Dispose();
                        }

                    }
                }
                catch (Itjp.Ijcad.Runtime.Exception ex)
                {
                    // Catches runtime errors raised outside the inner try, such as from the
                    // selection prompt.
                    ed.WriteMessage(ex.Message);
                }
                //////////ｅｎｄ

                try
                {

                    PromptSelectionResult pdata = ed.SelectImplied();   //本家
                    PromptSelectionOptions pp = new PromptSelectionOptions();
                    pp.MessageForAdding = "\n加工工程を選択: ";

                    pdata = ed.GetSelection(pp);
                    // If the process selection is not OK, nothing is written and the command goes
                    // to its closing messages.
                    if (pdata.Status == PromptStatus.OK)
                    {
                        Transaction tr = ed.Document.TransactionManager.StartTransaction();
                        try
                        {
                            ObjectId[] ppB = pdata.Value.GetObjectIds();
                            foreach (ObjectId pd in ppB)
                            {
                                DBObject ob = tr.GetObject(pd, OpenMode.ForRead);
                                Entity et = ob as Entity;
                                Point3dCollection mpnt = new Point3dCollection();
                                et.GetStretchPoints(mpnt);

                                DBText text = ob as DBText;

                                if (text != null)
                                {
                                    maker2.Add(text.TextString);
                                }
                            }
                            // Reversed before filtering, so list2 and the step output below follow
                            // the reverse of the selection order.
                            maker2.Reverse();

                            foreach (string s in maker2)
                            {
                                // A row counts as a machining step only if it contains Z, T, '.'
                                // and '/' at an index above 0, with two more characters after the
                                // T. A letter in the first position does not count toward this test.
                                if (s.IndexOf("Z") > 0 && s.IndexOf("T") > 0 && s.IndexOf(".") > 0 && s.IndexOf("/") > 0 && s.IndexOf("T") + 2 < s.Length)
                                {
                                    list2.Add(s);
                                    // This count is not used afterwards; maker is reset to 0
                                    // before each tool number is checked.
                                    maker++;
                                }
                            }
                            tr.Commit();




                        }

                        catch (Itjp.Ijcad.Runtime.Exception)
                        {
                            // Unlike the first selection, a runtime error here is not reported.
                            // The transaction is aborted and the file prompts still follow.
                            tr.Abort();

                        }
                        finally
                        {
                            tr.Dispose();
                        }

                        // ii4 first counts tool-file lines and is later reset to hold the highest
                        // subprogram letter index used.
                        int ii4 = 0;
                        double ss0 = 0;
                        // maker01 to maker09 hold the nine lines of the current tool group.
                        // maker01 is shortened to the tool code, for example "T5" or "T12".
                        string maker01 = "";
                        string maker02 = "";
                        string maker03 = "";
                        string maker04 = "";
                        string maker05 = "";
                        string maker06 = "";
                        string maker07 = "";
                        string maker08 = "";
                        string maker09 = "";
                        // makerS is the numeric part of the group's tool code, compared with the
                        // current tool number.
                        string makerS = "";
                        // makerC is a space-padded form of a two-character tool code, used as a
                        // second match pattern.
                        string makerC = "";

                        ed.WriteMessage("\n工具条件ファイルを選択");
                        PromptFileNameResult toolFileResult = ed.GetFileNameForOpen("工具条件ファイルを選択");

                        // A cancelled tool file prompt skips all file work.
                        if (toolFileResult.Status == PromptStatus.OK)
                        {
                            ed.WriteMessage("\nステータス {0}", toolFileResult.Status);

                            //READ用

                            ed.WriteMessage("\nＮＣデータファイルを");
                            // The NC output file. It is chosen after the tool file, and its
                            // existence triggers the overwrite dialog.
                            PromptFileNameResult ncFileResult = ed.GetFileNameForOpen("ＮＣデータファイルを");
                            ed.WriteMessage("\nﾌｧｲﾙ名： {0}", ncFileResult.StringResult);

                            overwriteDialog.testData111 = ncFileResult.StringResult;//フォーム６に代入
                                                                ///フォーム６表示朝のメッセージ出す
                            if (System.IO.File.Exists(ncFileResult.StringResult) == true)
                            {
                                // Cancel stops the command before the output file is opened.
                                if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(overwriteDialog) == DialogResult.Cancel)
                                {
                                    overwriteDialog.Dispose();
                                    ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                                    return;
                                }
                                overwriteDialog.Dispose();
                            }

                            // Checked after the dialog, so a cancelled prompt simply writes
                            // nothing.
                            if (ncFileResult.Status == PromptStatus.OK)
                            {

                                ed.WriteMessage("\nステータス {0}", ncFileResult.Status);
                                //一連なりのファイルを作ることにした　へ前半部分まずはＪＥＩコード　PROJECT２へ
                                using (StreamWriter s
                                      = new StreamWriter(ncFileResult.StringResult))
                                {


                                    // The first tool-file line is copied to the output and the
                                    // second becomes macroCall. Every line from the third on is
                                    // collected as tool records.
                                    using (StreamReader sr
                                      = new StreamReader(toolFileResult.StringResult))
                                    {
                                        string get1;

                                        for (ii4 = 0; (get1 = sr.ReadLine()) != null;)
                                        {

                                            ////ラインマック
                                            if (ii4 == 2 && (get1.Length == 0 || get1[0] != 'T'))
                                            {
                                                // By now the output file is already open and holds
                                                // the tool file's first line. Closing it here leaves
                                                // only that line in it.
                                                sr.Close();
                                                s.Close();
                                                ed.WriteMessage("\n工具条件ファイルではありません、ﾌﾟﾛｸﾞﾗﾑ中断します");

                                                return;
                                            }
                                            if (ii4 == 0)
                                            {
                                                // The tool file's first line becomes the first line
                                                // of the NC output.
                                                s.WriteLine(get1);
                                            }
                                            else if (ii4 == 1)
                                            {
                                                //G65  P9118みたいな感じ
                                                macroCall = get1;
                                            }
                                            else
                                            {
                                                // A file with fewer than three lines never reaches
                                                // the 'T' check and simply leaves no tool records.
                                                toolRecordLines.Add(get1); //それ以外の場合データレベルアップ
                                            }
                                            ii4 = ii4 + 1;
                                        }
                                        sr.Close();
                                    }
                                    ////////////////////////////////////////////e単体加工工程ＰＲＯＧＲＡＭ


                                    //工具番号の組み合わせを登録 次はtoolNumbersを使う
                                    for (i = 1; i <= 60; i++)
                                    {
                                        // Each candidate 1 to 60 is checked against every step, so
                                        // toolNumbers comes out sorted. A tool number of 0 or
                                        // above 60 is never added.
                                        maker = 0;
                                        foreach (string s3 in list2)
                                        {
                                            // Reads the tool number after the first T in the row.
                                            // "T5/" or "T5 " gives "5", while "T12/" gives "12".
                                            if (s3[s3.IndexOf("T") + 2] == '/')
                                            {
                                                maker06 = s3.Substring(s3.IndexOf("T") + 1, 1);
                                            }
                                            else if (s3[s3.IndexOf("T") + 2] == ' ')
                                            {
                                                maker06 = s3.Substring(s3.IndexOf("T") + 1, 1);
                                            }
                                            else
                                            {
                                                // Two characters are taken, so "T05/" gives "05",
                                                // which parses as 5.
                                                maker06 = s3.Substring(s3.IndexOf("T") + 1, 2);
                                            }

                                            //ｔ工具番号空白/対応
                                            // A T not followed by a number leaves 0, which no tool
                                            // number matches.
                                            double.TryParse(maker06, out ss0);


                                            // maker is reset for each i, so a tool number used by
                                            // many steps is still added to toolNumbers only once.
                                            if (i == ss0 && maker == 0)
                                            {
                                                // The text is stored as written, for example "05",
                                                // and is converted back with double.Parse in both
                                                // output passes.
                                                toolNumbers.Add(maker06);
                                                maker = maker + 1;

                                            }

                                        }
                                    }



                                    // Main program: for each tool in toolNumbers, the nine-line group
                                    // whose tool number matches produces one G65 line. Only the
                                    // group's lines 1 to 4 are used, and lines 3 and 4 are joined
                                    // without a space.
                                    foreach (string s1 in toolNumbers)
                                    {
                                        // Numeric value used to find the matching nine-line tool
                                        // group.
                                        ss0 = double.Parse(s1);



                                        // Counts lines within a nine-line group; it is reset to 0
                                        // after the ninth line.
                                        i = 0;
                                        foreach (string ss2 in toolRecordLines)
                                        {
                                            i = i + 1;
                                            if (i == 1)
                                            {
                                                // The tool code is the first two characters when the
                                                // third is a space, otherwise the first three. A
                                                // line like "T5 ..." gives "T5", and "T12..." gives
                                                // "T12".
                                                maker01 = ss2;
                                                //工具番号で一の桁が０の場合」
                                                if (ss2.Length > 2)
                                                {
                                                    if (ss2[2] == ' ')
                                                    {
                                                        maker01 = ss2.Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        maker01 = ss2.Substring(0, 3);
                                                    }
                                                }
                                            }
                                            if (i == 2) { maker02 = ss2; }
                                            if (i == 3) { maker03 = ss2; }
                                            if (i == 4) { maker04 = ss2; }
                                            if (i == 5) { maker05 = ss2; }
                                            if (i == 6) { maker06 = ss2; }
                                            if (i == 7) { maker07 = ss2; }
                                            if (i == 8) { maker08 = ss2; }
                                            if (i == 9)
                                            {
                                                maker09 = ss2;
                                                // A two-character code is padded, so "T5" becomes
                                                // "T5 " and makerS is "5 ". double.Parse accepts
                                                // that trailing space.
                                                if (maker01.Length < 3)
                                                {
                                                    maker01 = maker01 + " ";
                                                    makerS = maker01.Substring(maker01.IndexOf("T") + 1);
                                                }
                                                else
                                                {
                                                    makerS = maker01.Substring(maker01.IndexOf("T") + 1);
                                                }

                                                // Groups whose tool number does not match are
                                                // skipped. Their lines are still read, so the
                                                // nine-line alignment holds for the next group.
                                                if (double.Parse(makerS) == ss0)
                                                {

                                                    s.WriteLine("G65 " + macroCall + " " + maker01 + " " + maker02 + " " + maker03 + maker04);
                                                }



                                                // Restarts the count so the next nine lines form the
                                                // next group.
                                                i = 0;
                                            }
                                        }
                                    }

                                    // Ends the main program; the two blank lines separate it from
                                    // the per-tool blocks.
                                    s.WriteLine("M30");

                                    s.WriteLine("");
                                    s.WriteLine("");


                                    // From here on ii4 records the highest coordinate letter index
                                    // called, which decides how many O50xx blocks are written.
                                    ii4 = 0;
                                    ////////////////////もう一度----


                                    foreach (string s1 in toolNumbers)
                                    {
                                        // The second pass over the same groups writes one block
                                        // for each tool number.
                                        ss0 = double.Parse(s1);
                                        i = 0;
                                        foreach (string ss2 in toolRecordLines)
                                        {
                                            i = i + 1;
                                            if (i == 1)
                                            {
                                                maker01 = ss2;
                                                //工具番号で一の桁が０の場合」
                                                if (ss2.Length > 2)
                                                {
                                                    if (ss2[2] == ' ')
                                                    {
                                                        maker01 = ss2.Substring(0, 2);
                                                    }
                                                    else
                                                    {
                                                        maker01 = ss2.Substring(0, 3);
                                                    }
                                                }
                                            }
                                            if (i == 2) { maker02 = ss2; }
                                            if (i == 3) { maker03 = ss2; }
                                            if (i == 4) { maker04 = ss2; }
                                            if (i == 5) { maker05 = ss2; }
                                            if (i == 6) { maker06 = ss2; }
                                            if (i == 7) { maker07 = ss2; }
                                            if (i == 8) { maker08 = ss2; }
                                            if (i == 9)
                                            {
                                                maker09 = ss2;
                                                // Here makerS is taken from the characters after the
                                                // first, without searching for T. "T5" gives "5" and
                                                // "T12" gives "12".
                                                if (maker01.Length < 3)
                                                {
                                                    //０５／みたいな描き方てんこ盛り２桁の場合だけなんだよ
                                                    makerS = maker01.Substring(1, 1);
                                                }
                                                else
                                                {
                                                    makerS = maker01.Substring(1, 2);
                                                }


                                                if (double.Parse(makerS) == ss0)
                                                {

                                                    s.WriteLine(maker05);

                                                    //M98Phosejyo追記../--
                                                    string previousCondition = "";
                                                    // Cleared for each matching group, so makerC stays
                                                    // empty for three-character codes.
                                                    makerC = "";
                                                    //２文字っていう悲しい
                                                    if (maker01.Length < 3)
                                                    {
                                                        // "T5" becomes makerC "T5 " and maker01 "T5/". A row
                                                        // with "T5/" or "T5 " then matches, but a row with
                                                        // "T52" does not.
                                                        makerC = maker01 + " ";
                                                        maker01 = maker01 + "/";
                                                    }

                                                    foreach (string stepText in list2)
                                                    {
                                                        // IndexOf("") returns 0, so an empty makerC never
                                                        // passes the > 0 test. Only maker01 can match for
                                                        // three-character codes, and a code at position 0 is
                                                        // not counted.
                                                        if (stepText.IndexOf(maker01) > 0 || stepText.IndexOf(makerC) > 0)
                                                        {

                                                            // The condition runs from the row's first Z to its
                                                            // end; the filter above guarantees that a Z exists.
                                                            string stepCondition = stepText.Substring(stepText.IndexOf("Z"));

                                                            // Consecutive matching rows with the same condition
                                                            // produce only one condition line. The same
                                                            // condition appearing again after a different one is
                                                            // written again.
                                                            if (stepCondition != previousCondition)//文字列
                                                            {
                                                                s.WriteLine(maker06 + " " + stepCondition + " " + maker07 + " " + maker08 + " " + maker09);
                                                            }
                                                            previousCondition = stepCondition;

                                                            // Takes the first non-space among the first four
                                                            // characters as the hole letter. A row starting with
                                                            // four spaces leaves " ", which matches no letter
                                                            // below.
                                                            string js = stepText.Substring(0, 1);
                                                            if (js == " ") { js = stepText.Substring(1, 1); }
                                                            if (js == " ") { js = stepText.Substring(2, 1); }
                                                            if (js == " ") { js = stepText.Substring(3, 1); }

                                                            // Each letter calls its coordinate subprogram, as in
                                                            // the letter table code above. ii4 records the highest
                                                            // letter index used, and that decides how many O50xx
                                                            // blocks are written below.
                                                            if (js == "A") { s.WriteLine("M98 P5001"); if (ii4 < 1) { ii4 = 1; } }
                                                            if (js == "B") { s.WriteLine("M98 P5002"); if (ii4 < 2) { ii4 = 2; } }
                                                            if (js == "C") { s.WriteLine("M98 P5003"); if (ii4 < 3) { ii4 = 3; } }
                                                            if (js == "D") { s.WriteLine("M98 P5004"); if (ii4 < 4) { ii4 = 4; } }
                                                            if (js == "E") { s.WriteLine("M98 P5005"); if (ii4 < 5) { ii4 = 5; } }
                                                            if (js == "F") { s.WriteLine("M98 P5006"); if (ii4 < 6) { ii4 = 6; } }
                                                            if (js == "G") { s.WriteLine("M98 P5007"); if (ii4 < 7) { ii4 = 7; } }
                                                            if (js == "H") { s.WriteLine("M98 P5008"); if (ii4 < 8) { ii4 = 8; } }
                                                            if (js == "I") { s.WriteLine("M98 P5009"); if (ii4 < 9) { ii4 = 9; } }
                                                            if (js == "J") { s.WriteLine("M98 P5010"); if (ii4 < 10) { ii4 = 10; } }
                                                            if (js == "K") { s.WriteLine("M98 P5011"); if (ii4 < 11) { ii4 = 11; } }
                                                            if (js == "L") { s.WriteLine("M98 P5012"); if (ii4 < 12) { ii4 = 12; } }
                                                            if (js == "M") { s.WriteLine("M98 P5013"); if (ii4 < 13) { ii4 = 13; } }
                                                            if (js == "N") { s.WriteLine("M98 P5014"); if (ii4 < 14) { ii4 = 14; } }
                                                            if (js == "O") { s.WriteLine("M98 P5015"); if (ii4 < 15) { ii4 = 15; } }
                                                            if (js == "P") { s.WriteLine("M98 P5016"); if (ii4 < 16) { ii4 = 16; } }
                                                            if (js == "Q") { s.WriteLine("M98 P5017"); if (ii4 < 17) { ii4 = 17; } }
                                                            if (js == "R") { s.WriteLine("M98 P5018"); if (ii4 < 18) { ii4 = 18; } }
                                                            if (js == "S") { s.WriteLine("M98 P5019"); if (ii4 < 19) { ii4 = 19; } }
                                                            if (js == "T") { s.WriteLine("M98 P5020"); if (ii4 < 20) { ii4 = 20; } }
                                                            if (js == "U") { s.WriteLine("M98 P5021"); if (ii4 < 21) { ii4 = 21; } }
                                                            if (js == "V") { s.WriteLine("M98 P5022"); if (ii4 < 22) { ii4 = 22; } }
                                                            if (js == "W") { s.WriteLine("M98 P5023"); if (ii4 < 23) { ii4 = 23; } }
                                                            if (js == "X") { s.WriteLine("M98 P5024"); if (ii4 < 24) { ii4 = 24; } }
                                                            if (js == "Y") { s.WriteLine("M98 P5025"); if (ii4 < 25) { ii4 = 25; } }
                                                            if (js == "Z") { s.WriteLine("M98 P5026"); if (ii4 < 26) { ii4 = 26; } }

                                                            // Lowercase letters continue the numbering from 27
                                                            // to 52, in the same order as the code string.
                                                            if (js == "a") { s.WriteLine("M98 P5027"); if (ii4 < 27) { ii4 = 27; } }
                                                            if (js == "b") { s.WriteLine("M98 P5028"); if (ii4 < 28) { ii4 = 28; } }
                                                            if (js == "c") { s.WriteLine("M98 P5029"); if (ii4 < 29) { ii4 = 29; } }
                                                            if (js == "d") { s.WriteLine("M98 P5030"); if (ii4 < 30) { ii4 = 30; } }
                                                            if (js == "e") { s.WriteLine("M98 P5031"); if (ii4 < 31) { ii4 = 31; } }
                                                            if (js == "f") { s.WriteLine("M98 P5032"); if (ii4 < 32) { ii4 = 32; } }
                                                            if (js == "g") { s.WriteLine("M98 P5033"); if (ii4 < 33) { ii4 = 33; } }
                                                            if (js == "h") { s.WriteLine("M98 P5034"); if (ii4 < 34) { ii4 = 34; } }
                                                            if (js == "i") { s.WriteLine("M98 P5035"); if (ii4 < 35) { ii4 = 35; } }
                                                            if (js == "j") { s.WriteLine("M98 P5036"); if (ii4 < 36) { ii4 = 36; } }
                                                            if (js == "k") { s.WriteLine("M98 P5037"); if (ii4 < 37) { ii4 = 37; } }
                                                            if (js == "l") { s.WriteLine("M98 P5038"); if (ii4 < 38) { ii4 = 38; } }
                                                            if (js == "m") { s.WriteLine("M98 P5039"); if (ii4 < 39) { ii4 = 39; } }
                                                            if (js == "n") { s.WriteLine("M98 P5040"); if (ii4 < 40) { ii4 = 40; } }
                                                            if (js == "o") { s.WriteLine("M98 P5041"); if (ii4 < 41) { ii4 = 41; } }
                                                            if (js == "p") { s.WriteLine("M98 P5042"); if (ii4 < 42) { ii4 = 42; } }
                                                            if (js == "q") { s.WriteLine("M98 P5043"); if (ii4 < 43) { ii4 = 43; } }
                                                            if (js == "r") { s.WriteLine("M98 P5044"); if (ii4 < 44) { ii4 = 44; } }
                                                            if (js == "s") { s.WriteLine("M98 P5045"); if (ii4 < 45) { ii4 = 45; } }
                                                            if (js == "t") { s.WriteLine("M98 P5046"); if (ii4 < 46) { ii4 = 46; } }
                                                            if (js == "u") { s.WriteLine("M98 P5047"); if (ii4 < 47) { ii4 = 47; } }
                                                            if (js == "v") { s.WriteLine("M98 P5048"); if (ii4 < 48) { ii4 = 48; } }
                                                            if (js == "w") { s.WriteLine("M98 P5049"); if (ii4 < 49) { ii4 = 49; } }
                                                            if (js == "x") { s.WriteLine("M98 P5050"); if (ii4 < 50) { ii4 = 50; } }
                                                            if (js == "y") { s.WriteLine("M98 P5051"); if (ii4 < 51) { ii4 = 51; } }
                                                            if (js == "z") { s.WriteLine("M98 P5052"); if (ii4 < 52) { ii4 = 52; } }


                                                        }
                                                    }
                                                }
                                                // Restarts the count for the next nine-line group.
                                                i = 0;
                                            }
                                        }



                                        // M99 and a blank line close each tool's block, even when
                                        // no group matched its number.
                                        s.WriteLine("M99");
                                        s.WriteLine("");
                                    }

                                    //使われている工具プログラムの座標登録

                                    for (i = 1; i <= ii4; i++)
                                    {
                                        // One block is written for every index from 1 to ii4,
                                        // including letters that no step called. i = 3 gives
                                        // "O5003" and i = 27 gives "O5027".
                                        if (i < 10)
                                        {
                                            s.WriteLine("O500" + i.ToString());
                                        }
                                        if (i >= 10)
                                        {
                                            s.WriteLine("O50" + i.ToString());
                                        }
                                        // The letter for this block, for example i = 27 gives "a".
                                        string find = code.Substring(i - 1, 1);

                                        foreach (string s22 in list)
                                        {
                                            // Compares the row's first character with the block
                                            // letter. Rows of 20 characters or fewer, or with
                                            // non-numeric fields, are skipped.
                                            string s23 = s22.Substring(0, 1);
                                            //中心X座標
                                            if (s23 == find && s22.Length > 20 && double.TryParse(s22.Substring(10, 9), out double xVal) && double.TryParse(s22.Substring(20), out double yVal))
                                            {
                                                // X is read from the 9 characters at index 10 and Y
                                                // from index 20 to the end. Both are written with
                                                // three decimals, for example "X12.500Y-3.000". A
                                                // text of the letter without these numbers is skipped.
                                                s.WriteLine("X{0:0.000}Y{1:0.000}"
                                                    , xVal, yVal);
                                            }

                                        }

                                        // M99 ends each coordinate subprogram, after its X/Y lines
                                        // or straight after the O line when no row matched.
                                        s.WriteLine("M99");
                                        s.WriteLine("");


                                    }

                                    // Closes the NC file after the last coordinate subprogram.
                                    s.Close();

                                }

                            }

                        }
                    }
                }
                catch (Itjp.Ijcad.Runtime.Exception ex)
                {
                    // Reports runtime errors raised during the second selection or file writing,
                    // then shows the closing messages.
                    ed.WriteMessage(ex.Message);
                }

                // Closing messages, skipped when the overwrite dialog is cancelled or the tool
                // file check fails.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-ANA1");
                ed.WriteMessage("\n終了します");
            }
            else
            {
                // Outside the allowed months only this message box appears.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");

            }

        }

        //-----------------------------------ここからはサブルーチンですっ------------
        private static Point2d Polar2Points(Point2d pPt, double dAng, double dDist)
        {
            // Returns the point at distance dDist from pPt along angle dAng, in radians from the
            // +X axis. With angle 0 and distance 10 from (1,2), the result is (11,2); a negative
            // distance goes the opposite way.
            return new Point2d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng));
        }

        private static Point3d Polar3Points(Point3d pPt, double dAng, double dDist)
        {
            // Same computation as Polar2Points, but on a 3D point whose Z is carried over
            // unchanged.
            return new Point3d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng), pPt.Z);
        }

    }
}
