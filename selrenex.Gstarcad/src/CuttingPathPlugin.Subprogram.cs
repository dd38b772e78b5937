/*
 * Registers the NC-ANA1 command, which turns drawing text into one NC program file made of a main
 * program, one tool-change block per tool and numbered coordinate subprograms. The command reads
 * two user selections of DBText (coordinate texts, then machining-step texts) and a tool-condition
 * text file. It then writes the output in three passes: G65 tool-setting lines ended by M30,
 * per-tool blocks of condition lines and M98 calls each ended by M99, and subprograms from O5001
 * upward holding X/Y lines. The step texts link the passes: the number after their T picks the
 * tool records used, the text from Z onward becomes condition lines, and their leading letter
 * picks both the subprogram called and the coordinate texts put into it. All of this runs only
 * when the current year and month pass the check at the top; otherwise a message box is shown, and
 * two helpers compute a point at a given angle and distance from a base point.
 */
using System;
using System.IO;
using System.Collections.Generic;
using GrxCAD.DatabaseServices;
using GrxCAD.Geometry;
using GrxCAD.EditorInput;
using GrxCAD.Runtime;
using GrxCAD.ApplicationServices;
using MessageBox = System.Windows.Forms.MessageBox;

namespace selrenex
{
    public partial class CuttingPathPlugin : selrenex.Form1
    {
        /// <summary>
        /// Entry point of the NC-ANA1 command. The steps run in a fixed order: coordinate
        /// selection, step selection, tool-condition file, then NC output file. A cancelled
        /// coordinate selection leaves List1 empty and the command goes on. A cancelled step
        /// selection skips the file prompts and all output, and a cancelled file prompt ends the
        /// work with nothing written.
        /// </summary>
        [CommandMethod("NC-ANA1", CommandFlags.UsePickSet | CommandFlags.Redraw)]//ストレッチポイント副プロ版
        public static void CreateSubprograms()
        {
            // Asks whether an existing NC file may be overwritten. It is shown only when the
            // chosen output path already exists, and its testData111 receives that path before it
            // is shown.
            Form6 overwriteDialog = new Form6();
            int i = 0;
            // Letter table for subprogram numbering. Position n (1-based) in this string is the
            // letter whose steps call M98 P5000+n and whose coordinate texts go into subprogram
            // O5000+n, so A is 1, Z is 26, a is 27 and z is 52.
            string s1 = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            // Holds the second line of the tool-condition file, which is inserted after G65 in
            // every tool-setting line.
            string macroCall = "";

            Document doc = Application.DocumentManager.MdiActiveDocument; //図面の情報を取得する
            Editor ed = doc.Editor;//編集情報を取得する

            //テキスト配列
            List<string> List1 = new List<string>();
            // List1 holds the coordinate texts of the first selection, and List2 holds the step
            // texts of the second selection that pass the format test; every later pass reads them
            // in list order.
            List<string> List2 = new List<string>();
 
            // Raw text strings of the second selection, before the format test.
            List<string> List4 = new List<string>();

            // Tool-condition file lines from the third line on, later read in groups of nine lines
            // per tool record.
            List<string> toolRecordLines = new List<string>();
            // Distinct tool numbers used by the steps, kept as the text found after T and ordered
            // ascending by the 1 to 60 scan.
            List<string> toolNumbers = new List<string>();
            //西暦のチェック、日付制限
            DateTime dt = DateTime.Now;
            int Num1, Num2;
            int Flag1 = 0;
            //Year取得
            Num1 = dt.Year;
            Num2 = dt.Month;
            Flag1 = 0;
            // Trial gate: Flag1 is set to 1 only when the current year and month match one of the
            // two pairs checked here. In any other month the whole command is replaced by the
            // expiry message at the end.
            if (Num1 == 2025 && Num2 == 1 && Flag1 == 0)//日付の制限
            {
                Flag1 = 1;
            }
            if (Num1 == 2025 && Num2 == 2 && Flag1 == 0)//日付の制限
            {
                Flag1 = 1;
            }


            // All selection, file reading and output happen inside this branch.
            if (Flag1 == 1)
            {



                // First selection: coordinate texts. A CAD runtime exception here is reported, and
                // the command continues to the step selection with whatever List1 holds.
                try
                {
                    ed.WriteMessage("\nサブプログラム作成プログラム");


                    PromptSelectionResult result = ed.SelectImplied();

                    PromptSelectionOptions pOption = new PromptSelectionOptions();
                    pOption.MessageForAdding = "\n座標表を選択: ";
                    result = ed.GetSelection(pOption);

                    // Only an OK selection is read. A cancel leaves List1 empty, and the
                    // subprograms written later then hold only their header and M99.
                    if (result.Status == PromptStatus.OK)
                    {
                        // Objects are opened ForRead and nothing is changed through this
                        // transaction, so it only serves to read the selected texts.
                        Transaction traTest = doc.TransactionManager.StartTransaction();
                        try
                        {

                            // The ids are visited in the order the selection set returns them; the
                            // list is reversed after the loop.
                            foreach (ObjectId id in result.Value.GetObjectIds())
                            {
                        

                                DBObject obj = traTest.GetObject(id, OpenMode.ForRead);

                                GrxCAD.DatabaseServices.Entity entity = (GrxCAD.DatabaseServices.Entity)obj;

                                Point3dCollection acPt3dCol = new Point3dCollection();

                                entity.GetStretchPoints(acPt3dCol);

                                // Only DBText adds to List1; any selected object of another type
                                // is passed over.
                                var text = obj as DBText;

                                if (text != null)//座標テキストのとき
                                {
                                                                                                   
                                    // TextString is stored unchanged; its column layout is parsed
                                    // only when the subprograms are written.
                                    List1.Add(text.TextString);

                                }
                            }

                            //テキスト配列を反転後コピー
                           
                            List1.Reverse();


                            traTest.Commit();
                        }
                        catch (GrxCAD.Runtime.Exception ex)
                        {
                            // The message is shown and the transaction aborted; texts collected
                            // before the failure stay in List1.
                            ed.WriteMessage(ex.Message);
                            traTest.Abort();
                        }
                        finally
                        {
                            traTest.Dispose();
                        }

                    }

                }
                catch (GrxCAD.Runtime.Exception ex)
                {
                    ed.WriteMessage(ex.Message);

                }

                //文字列を含む工程を抽出
                try
                {

                    // Second selection: machining-step texts. Everything after it, including both
                    // file prompts and the NC output, runs only when this selection returns OK.
                    PromptSelectionResult result = ed.SelectImplied();

                    PromptSelectionOptions pOption = new PromptSelectionOptions();
                    pOption.MessageForAdding = "\n加工工程を選択: ";

                    result = ed.GetSelection(pOption);

                    if (result.Status == PromptStatus.OK)
                    {
                        Transaction traTest = doc.TransactionManager.StartTransaction();

                        try
                        {



                            // Same reading rule as the first selection: only DBText strings are
                            // kept, in selection-set order.
                            foreach (ObjectId id in result.Value.GetObjectIds())
                            {

                                DBObject obj = traTest.GetObject(id, OpenMode.ForRead);

                                GrxCAD.DatabaseServices.Entity entity = (GrxCAD.DatabaseServices.Entity)obj;

                                Point3dCollection acPt3dCol = new Point3dCollection();

                                entity.GetStretchPoints(acPt3dCol);


                                var text = obj as DBText;

                                if (text != null)//字列のとき
                                {                                  
                                    // Collected unfiltered; the format test runs after the list is
                                    // reversed.
                                    List4.Add(text.TextString);
                                }
                            }

                            // Reversed like List1, so List2, the tool blocks and the M98 calls
                            // follow the reverse of the selection set's order.
                            List4.Reverse();

                            // Keeps a text only when Z, T, a period and a slash each occur after
                            // position 0 and at least two characters follow the first T, so the
                            // later read at T+2 stays inside the string. For example, " A
                            // T5/Z-2.0" passes: T is at 3, Z at 6, the slash at 5, the period at
                            // 9, and 3+2=5 is less than the length 11.
                            foreach (String str in List4)
                            {
                                ////Zを含むものが時間設定
                                if (str.IndexOf("Z") > 0 && str.IndexOf("T") > 0 && str.IndexOf(".") > 0 && str.IndexOf("/") > 0 && str.IndexOf("T") + 2 < str.Length)
                                {
                                    List2.Add(str);
                                    i++;

                                }
                            }

                           

                            // Committing only closes the read-only transaction.
                            traTest.Commit();
                        }
                        catch (GrxCAD.Runtime.Exception ex)
                        {
                            // Failures in this block are not reported; the transaction is aborted
                            // and the command continues with whatever List2 holds at that point.
                            traTest.Abort();
                        }
                        finally
                        {
                            traTest.Dispose();
                        }

                        // Working variables shared by both output passes. i1 is the loop or
                        // line-in-record counter. i7 first marks a tool number as already added
                        // and later holds the highest subprogram index called. s3 to s11 hold the
                        // nine lines of the current tool record, s12 the tool number text and d12
                        // its value.
                        int i1;
         
                        int i7;
                        double d12;
                        string s3 = ""; string s4 = ""; string s5 = ""; string s6 = ""; string s7 = ""; string s8 = "";
                        string s9 = ""; string s10 = ""; string s11 = ""; string s12 = ""; string s13 = "";

                        i1 = 0;
                        
                        i7 = 0;
                        d12 = 0.000d;
                        s3 = "";
                        s4 = "";
                        s5 = "";
                        s6 = "";
                        s7 = "";
                        s8 = "";
                        s9 = "";
                        s10 = "";
                        s11 = "";
                        s12 = "";
                        s13 = "";


                        // Cancelling this prompt ends the command without asking for the output
                        // file; only the closing messages are printed.
                        ed.WriteMessage("\n工具条件ファイルを選択");

                        PromptFileNameResult result1 = ed.GetFileNameForOpen("工具条件ファイルを選択");
                      

                        if (result1.Status == PromptStatus.OK)
                        {
                            // Reports the prompt status before the output file is asked for.
                            ed.WriteMessage("\nステータス {0}", result1.Status);
                            ed.WriteMessage("\nＮＣデータファイルを");
                            PromptFileNameResult result2 = ed.GetFileNameForOpen("ＮＣデータファイルを");
                            ed.WriteMessage("\nﾌｧｲﾙ名： {0}",result2.StringResult);

                            overwriteDialog.testData111 = result2.StringResult;
                            
                            // Only an existing path triggers the overwrite question. File.Exists
                            // returns false for a missing or empty path, so a new file name goes
                            // straight on to writing.
                            if (System.IO.File.Exists(result2.StringResult))
                            {
                                // Cancel ends the command at once: no file is opened and the
                                // closing messages are not printed.
                                if (Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
                                {
                                    overwriteDialog.Dispose();
                    
                                    ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");

                                    return;
                                }
                                // After an accepted overwrite the dialog is disposed and writing
                                // goes on.
                                overwriteDialog.Dispose();

                            }


                            // Even after an accepted overwrite, writing starts only if the file
                            // prompt itself returned OK.
                            if (result2.Status == PromptStatus.OK)
                            {

                                ed.WriteMessage("\nステータス {0}", result2.Status);
                                // The StreamWriter replaces any existing content of the file.
                                // Output order: the tool file's first line, G65 lines, M30,
                                // per-tool blocks each ended by M99, then the subprograms from
                                // O5001 upward each ended by M99.
                                using (StreamWriter sw = new StreamWriter(result2.StringResult))
                                {



                             

                                    using (StreamReader sr1 = new StreamReader(result1.StringResult))
                                    {
                                        int j = 0;
                                        string line;
                                        // 1行ずつ読み込み
                                        while ((line = sr1.ReadLine()) != null)
                                        {
                                            // Format check on the third line: it must be non-empty
                                            // and start with T. Otherwise the reader and writer
                                            // are closed and the command returns without the
                                            // closing messages.
                                            if (j == 2 && (line.Length == 0 || line[0] != 'T'))
                                            {
                                                sr1.Close();
                                                sw.Close();
                                                ed.WriteMessage("\n工具条件ファイルではありません、ﾌﾟﾛｸﾞﾗﾑ中断します");
                                                return;
                                            }
                                            // The first line goes to the output unchanged, so it
                                            // heads the NC file.
                                            if (j == 0)
                                            {
                                                sw.WriteLine(line);
                                            }
                                            else if (j == 1)
                                            {
                                                // The second line is kept whole and reused in every
                                                // G65 line.
                                                macroCall = line;
                                            }
                                            else 
                                            {

                                                // Every line from the third on, blank ones included,
                                                // is kept; record boundaries are found later only by
                                                // counting nine lines.
                                                toolRecordLines.Add(line);
                                            }
                                            j++;

                                        }

                                        // The tool file is fully read before any G65 line is
                                        // written.
                                        sr1.Close();


                                    }
                                    // Tool numbers are collected in ascending order from 1 to 60.
                                    // Step tools outside that range never reach toolNumbers and are
                                    // never output.
                                    for (i1 = 1; i1 <= 60; i1++)
                                    {

                                        // i7 is reset for each number, so a tool used by several
                                        // steps is added to toolNumbers only once.
                                        i7 = 0;

                                        // For each step, the tool number is the text right after
                                        // the first T. A slash or space at T+2 means a one-digit
                                        // number, so "T5/" and "T5 " give "5". Any other character
                                        // there takes two characters, so "T12/" gives "12" and
                                        // "T05/" gives "05".
                                        foreach (String str in List2)
                                        {

                                            //tool番号を取得
                                            if (str[str.IndexOf("T") + 2] == '/')
                                            {
                                                // One digit followed by a slash, as in "T5/".
                                                s12 = str.Substring(str.IndexOf("T") + 1, 1);

                                            }
                                            else if (str[str.IndexOf("T") + 2] == ' ')
                                            {
                                                // One digit followed by a space, as in "T5 ".
                                                s12 = str.Substring(str.IndexOf("T") + 1, 1);
                                            }
                                            else 
                                            {

                                                // Two characters, as in "T12"; a second character
                                                // that is not a digit makes the parse below fail.
                                                s12 = str.Substring(str.IndexOf("T") + 1, 2);
                                            }

                                            // The number is parsed as a double only to compare it
                                            // with the loop counter, so "05" and "5" both match 5.
                                            // A T not followed by a number leaves 0, which no tool
                                            // number matches.
                                            double.TryParse(s12, out d12);

                                 

                                            // A match stores s12 as written, for example "05", and
                                            // both later passes parse it again with double.Parse;
                                            // this succeeds because the same text already parsed
                                            // to a non-zero value here.
                                            if (i1 == d12 && i7 == 0)
                                            {
                                                toolNumbers.Add(s12);

                                                i7++;

                                              
                                            }

                                        }



                                    }
                                    // First pass: for each used tool, in ascending order, scans
                                    // all tool records and writes one G65 line for each record
                                    // whose number matches.
                                    foreach (string str5 in toolNumbers)
                                    {
                                        // d12 is the tool number that the records are compared
                                        // against.
                                        d12 = double.Parse(str5);

                                        // i1 counts lines within the current nine-line record. It
                                        // is reset to 0 after the ninth line, so the tenth entry
                                        // of toolRecordLines starts the next record.
                                        i1 = 0;

                                        foreach (string str6 in toolRecordLines)
                                        {


                                            i1++;

                                            // The first record line gives the tool code s3. When
                                            // its third character is a space the code has two
                                            // characters ("T5"); otherwise it has three ("T12"). A
                                            // line of two characters or fewer is used whole.
                                            if (i1 == 1)
                                            {
                                                s3 = str6;


                                                if (str6.Length > 2)
                                                {
                                                    if (str6[2] == ' ')
                                                    {
                                                       
                                                        s3 = str6.Substring(0, 2);
                                                        
                                                    }
                                                    else
                                                    {
                                                     
                                                        s3 = str6.Substring(0, 3);
                                                        
                                                    }
                                                   
                                                }
                                                
                                            }

                                            if (i1 == 2)
                                            {

                                                s4 = str6;
                                            }
                                            if (i1 == 3)
                                            {
                                                s5 = str6;
                                            }
                                            if (i1 == 4)
                                            {
                                                s6 = str6;
                                            }
                                            if (i1 == 5)
                                            {
                                                s7 = str6;
                                            }
                                            if (i1 == 6)
                                            {
                                                s8 = str6;
                                            }

                                            if (i1 == 7)
                                            {
                                                s9 = str6;

                                            }
                                            if (i1 == 8)
                                            {
                                                s10 = str6;
                                            }
                                            // The ninth line closes the record, so the number
                                            // check and the output happen here, once all nine
                                            // fields are known. A trailing group of fewer than
                                            // nine lines never gets here and is ignored.
                                            if (i1 == 9)
                                            {
                                                s11 = str6;

                                                // A two-character code gets a trailing space, so
                                                // "T5" becomes "T5 " and s12 is "5 "; double.Parse
                                                // accepts trailing white space. The padded code is
                                                // what appears in the G65 line.
                                                if(s3.Length < 3)
                                                {
                                                    s3 = s3 + " ";
                                                    s12 = s3.Substring(s3.IndexOf("T") + 1);
                                                }
                                                else
                                                {

                                                    // For a three-character code such as "T12", s12 is
                                                    // "12".
                                                    s12 = s3.Substring(s3.IndexOf("T") + 1);
                                                    

                                                }

                                                // Only the record whose tool number equals the
                                                // current toolNumbers entry is written. Records for tools
                                                // no step uses are skipped.
                                                if (double.Parse(s12) == d12)//toolRecordLinesの工具と同じとき
                                                {
                                                    // Line layout: G65, macroCall, the tool code and s4,
                                                    // separated by spaces, then s5 and s6 joined with no
                                                    // space. With a padded code such as "T5 ", two
                                                    // spaces follow the code.
                                                    sw.WriteLine("G65 " + macroCall + " " + s3 + " " + s4 + " " + s5 + s6);
                                                }

                                                // Reset so the next line starts a new nine-line
                                                // record.
                                                i1 = 0;

                                            }


                                        }


                                    }


                                    // M30 ends the main program, and the two blank lines separate
                                    // it from the tool blocks.
                                    sw.WriteLine("M30");
                                    sw.WriteLine("");
                                    sw.WriteLine("");

                                    ///工具交換
                                    i7 = 0;

                                    // Second pass: one block per used tool, in the same order as
                                    // the G65 lines. i7 was reset to 0 just above and from here
                                    // holds the highest subprogram index any step calls, which
                                    // sets how many subprograms are written at the end.
                                    foreach (string str5 in toolNumbers)
                                    {
                                        //工具盤に何番目のデータかを数える変数
                                        //工具番号、工具長、工具径

                                        d12 = double.Parse(str5);

                                        // Same nine-line record counting as the first pass.
                                        i1 = 0;

                                        foreach (string str6 in toolRecordLines)
                                        {


                                            i1++;

                                            // Same tool-code rule as the first pass: two
                                            // characters when the third is a space, otherwise
                                            // three.
                                            if (i1 == 1)
                                            {
                                                s3 = str6;


                                                if (str6.Length > 2)
                                                {
                                                    if (str6[2] == ' ')
                                                    {

                                                        s3 = str6.Substring(0, 2);

                                                    }
                                                    else
                                                    {

                                                        s3 = str6.Substring(0, 3);

                                                    }

                                                }

                                            }

                                            // Fields are stored exactly as in the first pass.
                                            if (i1 == 2)
                                            {

                                                s4 = str6;
                                            }
                                            if (i1 == 3)
                                            {
                                                s5 = str6;
                                            }
                                            if (i1 == 4)
                                            {
                                                s6 = str6;
                                            }
                                            if (i1 == 5)
                                            {
                                                s7 = str6;
                                            }
                                            if (i1 == 6)
                                            {
                                                s8 = str6;
                                            }

                                            if (i1 == 7)
                                            {
                                                s9 = str6;

                                            }
                                            if (i1 == 8)
                                            {
                                                s10 = str6;
                                            }
                                            // Ninth line: the record is complete and is checked
                                            // against the current tool.
                                            if (i1 == 9)
                                            {
                                                s11 = str6;

                                                if (s3.Length < 3)
                                                {

                                                    // The number is cut from fixed positions after the
                                                    // first character, so "T5" gives "5". In this pass
                                                    // s3 has no padding yet.
                                                    s12 = s3.Substring(1,1);//空白を含む２桁の番号を切り取る
                                                }
                                                else
                                                {

                                                    // A three-character code such as "T12" gives "12".
                                                    s12 = s3.Substring(1,2);//空白を含む２桁の番号を切り取る
                                                    

                                                }

                                                if (double.Parse(s12) == d12)//toolRecordLinesの工具と同じとき
                                                {

                                                    // The record's fifth line opens the tool block.
                                                    sw.WriteLine(s7);

                                                    string previousCondition = "";
                                                    s13 = "";
                                                    // For a two-character code, steps are matched on
                                                    // "T1/" or "T1 " so that T1 does not also match T10
                                                    // to T19. For a three-character code s13 stays
                                                    // empty. IndexOf of an empty string returns 0, which
                                                    // fails the > 0 test, so only s3 is matched.
                                                    if (s3.Length < 3)
                                                    {
                                                        s13 = s3 + " ";
                                                        // s3 is changed in place, but the next record's
                                                        // first line sets it again.
                                                        s3 = s3+"/";

                                                    }


                                                    // Steps are visited in List2 order, so the condition
                                                    // lines and M98 calls of a tool follow the reversed
                                                    // selection order.
                                                    foreach (string str3 in List2)
                                                    {


                                                        // A step belongs to this tool when the code appears
                                                        // after position 0 of its text.
                                                        if (str3.IndexOf(s3) > 0 || str3.IndexOf(s13) > 0)
                                                        {
                                                            // The condition is the text from the first Z to the
                                                            // end, for example "Z-2.0" from " A T5/Z-2.0".
                                                            string stepCondition = str3.Substring(str3.IndexOf("Z"));
                                                            if (stepCondition != previousCondition)//previousConditionと異なるならstepConditionをpreviousConditionに
                                                            {
                                                                // A condition line is s8, the condition, s9, s10 and
                                                                // s11 separated by spaces. Consecutive steps of this
                                                                // tool with the same condition write it once, but a
                                                                // condition that returns after a different one is
                                                                // written again.
                                                                sw.WriteLine(s8 + " " + stepCondition + " " + s9 + " " + s10 + " " + s11);
                                                            }
                                                            // previousCondition starts empty for each tool record, so the
                                                            // first step of every tool always writes its
                                                            // condition line.
                                                            previousCondition = stepCondition;

                                                            // txtファイルにtoolコードを吐き出しの抽出」 

                                                            string s = str3.Substring(0, 1);

                                                            // The step's letter is its first non-space character
                                                            // among the first four; for " A T5/Z-2.0" it is "A".
                                                            // If all four are spaces, s stays a space and no M98
                                                            // line is written, and the same holds for any
                                                            // character that is not a letter of s1.
                                                            if (s == " ")
                                                            {
                                                                s = str3.Substring(1, 1);
                                                            }
                                                            if (s == " ")
                                                            {
                                                                s = str3.Substring(2, 1);
                                                            }
                                                            if (s == " ")
                                                            {
                                                                s = str3.Substring(3, 1);
                                                            }



                                                            ////M98　ｘｘの挿入

                                                            
                                                            if (s == "A")
                                                            {
                                                                // Each letter writes M98 P5000 plus its 1-based
                                                                // position in s1 and raises i7 to at least that
                                                                // position. i7 therefore ends as the largest index
                                                                // called, not a count: steps that use only A and C
                                                                // leave i7 at 3.
                                                                sw.WriteLine("M98 P5001");
                                                                if (i7 < 1)
                                                                {
                                                                    i7 = 1;
                                                                }


                                                            }
                                                            if (s == "B")
                                                            {
                                                                // B is index 2, so it calls P5002.
                                                                sw.WriteLine("M98 P5002");
                                                                if (i7 < 2)
                                                                {
                                                                    i7 = 2;
                                                                }

                                                            }
                                                            if (s == "C")
                                                            {
                                                                sw.WriteLine("M98 P5003");
                                                                if (i7 < 3)
                                                                {
                                                                    i7 = 3;
                                                                }

                                                            }
                                                            if (s == "D")
                                                            {
                                                                sw.WriteLine("M98 P5004");
                                                                if (i7 < 4)
                                                                {
                                                                    i7 = 4;
                                                                }

                                                            }
                                                            if (s == "E")
                                                            {
                                                                sw.WriteLine("M98 P5005");
                                                                if (i7 < 5)
                                                                {
                                                                    i7 = 5;
                                                                }

                                                            }
                                                            if (s == "F")
                                                            {
                                                                sw.WriteLine("M98 P5006");
                                                                if (i7 < 6)
                                                                {
                                                                    i7 = 6;
                                                                }

                                                            }
                                                            if (s == "G")
                                                            {
                                                                sw.WriteLine("M98 P5007");
                                                                if (i7 < 7)
                                                                {
                                                                    i7 = 7;
                                                                }

                                                            }
                                                            if (s == "H")
                                                            {
                                                                sw.WriteLine("M98 P5008");
                                                                if (i7 < 8)
                                                                {
                                                                    i7 = 8;
                                                                }

                                                            }
                                                            if (s == "I")
                                                            {
                                                                sw.WriteLine("M98 P5009");
                                                                if (i7 < 9)
                                                                {
                                                                    i7 = 9;
                                                                }

                                                            }
                                                            if (s == "J")
                                                            {
                                                                // From J on, the index has two digits (P5010), which
                                                                // matches the O50 header form used for indexes of 10
                                                                // and above.
                                                                sw.WriteLine("M98 P5010");
                                                                if (i7 < 10)
                                                                {
                                                                    i7 = 10;
                                                                }

                                                            }
                                                            if (s == "K")
                                                            {
                                                                sw.WriteLine("M98 P5011");
                                                                if (i7 < 11)
                                                                {
                                                                    i7 = 11;
                                                                }

                                                            }
                                                            if (s == "L")
                                                            {
                                                                sw.WriteLine("M98 P5012");
                                                                if (i7 < 12)
                                                                {
                                                                    i7 = 12;
                                                                }

                                                            }
                                                            if (s == "M")
                                                            {
                                                                sw.WriteLine("M98 P5013");
                                                                if (i7 < 13)
                                                                {
                                                                    i7 = 13;
                                                                }

                                                            }
                                                            if (s == "N")
                                                            {
                                                                sw.WriteLine("M98 P5014");
                                                                if (i7 < 14)
                                                                {
                                                                    i7 = 14;
                                                                }

                                                            }
                                                            if (s == "O")
                                                            {
                                                                sw.WriteLine("M98 P5015");
                                                                if (i7 < 15)
                                                                {
                                                                    i7 = 15;
                                                                }

                                                            }
                                                            if (s == "P")
                                                            {
                                                                sw.WriteLine("M98 P5016");
                                                                if (i7 < 16)
                                                                {
                                                                    i7 = 16;
                                                                }

                                                            }
                                                            if (s == "Q")
                                                            {
                                                                sw.WriteLine("M98 P5017");
                                                                if (i7 < 17)
                                                                {
                                                                    i7 = 17;
                                                                }

                                                            }
                                                            if (s == "R")
                                                            {
                                                                sw.WriteLine("M98 P5018");
                                                                if (i7 < 18)
                                                                {
                                                                    i7 = 18;
                                                                }

                                                            }
                                                            if (s == "S")
                                                            {
                                                                sw.WriteLine("M98 P5019");
                                                                if (i7 < 19)
                                                                {
                                                                    i7 = 19;
                                                                }

                                                            }
                                                            if (s == "T")
                                                            {
                                                                sw.WriteLine("M98 P5020");
                                                                if (i7 < 20)
                                                                {
                                                                    i7 = 20;
                                                                }

                                                            }
                                                            if (s == "U")
                                                            {
                                                                sw.WriteLine("M98 P5021");
                                                                if (i7 < 21)
                                                                {
                                                                    i7 = 21;
                                                                }

                                                            }
                                                            if (s == "V")
                                                            {
                                                                sw.WriteLine("M98 P5022");
                                                                if (i7 < 22)
                                                                {
                                                                    i7 = 22;
                                                                }

                                                            }
                                                            if (s == "W")
                                                            {
                                                                sw.WriteLine("M98 P5023");
                                                                if (i7 < 23)
                                                                {
                                                                    i7 = 23;
                                                                }

                                                            }
                                                            if (s == "X")
                                                            {
                                                                sw.WriteLine("M98 P5024");
                                                                if (i7 < 24)
                                                                {
                                                                    i7 = 24;
                                                                }

                                                            }
                                                            if (s == "Y")
                                                            {
                                                                sw.WriteLine("M98 P5025");
                                                                if (i7 < 25)
                                                                {
                                                                    i7 = 25;
                                                                }

                                                            }
                                                            if (s == "Z")
                                                            {
                                                                // Z is index 26, the last uppercase letter.
                                                                sw.WriteLine("M98 P5026");
                                                                if (i7 < 26)
                                                                {
                                                                    i7 = 26;
                                                                }

                                                            }
                                                            if (s == "a")
                                                            {
                                                                // Lowercase letters continue after Z, so a is index
                                                                // 27 and calls P5027.
                                                                sw.WriteLine("M98 P5027");
                                                                if (i7 < 27)
                                                                {
                                                                    i7 = 27;
                                                                }

                                                            }
                                                            if (s == "b")
                                                            {
                                                                sw.WriteLine("M98 P5028");
                                                                if (i7 < 28)
                                                                {
                                                                    i7 = 28;
                                                                }

                                                            }
                                                            if (s == "c")
                                                            {
                                                                sw.WriteLine("M98 P5029");
                                                                if (i7 < 29)
                                                                {
                                                                    i7 = 29;
                                                                }

                                                            }
                                                            if (s == "d")
                                                            {
                                                                sw.WriteLine("M98 P5030");
                                                                if (i7 < 30)
                                                                {
                                                                    i7 = 30;
                                                                }

                                                            }
                                                            if (s == "e")
                                                            {
                                                                sw.WriteLine("M98 P5031");
                                                                if (i7 < 31)
                                                                {
                                                                    i7 = 31;
                                                                }

                                                            }
                                                            if (s == "f")
                                                            {
                                                                sw.WriteLine("M98 P5032");
                                                                if (i7 < 32)
                                                                {
                                                                    i7 = 32;
                                                                }

                                                            }
                                                            if (s == "g")
                                                            {
                                                                sw.WriteLine("M98 P5033");
                                                                if (i7 < 33)
                                                                {
                                                                    i7 = 33;
                                                                }

                                                            }
                                                            if (s == "h")
                                                            {
                                                                sw.WriteLine("M98 P5034");
                                                                if (i7 < 34)
                                                                {
                                                                    i7 = 34;
                                                                }

                                                            }
                                                            if (s == "i")
                                                            {
                                                                sw.WriteLine("M98 P5035");
                                                                if (i7 < 35)
                                                                {
                                                                    i7 = 35;
                                                                }

                                                            }
                                                            if (s == "j")
                                                            {
                                                                sw.WriteLine("M98 P5036");
                                                                if (i7 < 36)
                                                                {
                                                                    i7 = 36;
                                                                }

                                                            }
                                                            if (s == "k")
                                                            {
                                                                sw.WriteLine("M98 P5037");
                                                                if (i7 < 37)
                                                                {
                                                                    i7 = 37;
                                                                }

                                                            }
                                                            if (s == "l")
                                                            {
                                                                sw.WriteLine("M98 P5038");
                                                                if (i7 < 38)
                                                                {
                                                                    i7 = 38;
                                                                }

                                                            }
                                                            if (s == "m")
                                                            {
                                                                sw.WriteLine("M98 P5039");
                                                                // m is index 39 and calls P5039.
                                                                if (i7 < 39)
                                                                {
                                                                    i7 = 39;
                                                                }

                                                            }
                                                            if (s == "n")
                                                            {
                                                                sw.WriteLine("M98 P5040");
                                                                if (i7 < 40)
                                                                {
                                                                    i7 = 40;
                                                                }

                                                            }
                                                            if (s == "o")
                                                            {
                                                                sw.WriteLine("M98 P5041");
                                                                if (i7 < 41)
                                                                {
                                                                    i7 = 41;
                                                                }

                                                            }
                                                            if (s == "p")
                                                            {
                                                                sw.WriteLine("M98 P5042");
                                                                if (i7 < 42)
                                                                {
                                                                    i7 = 42;
                                                                }

                                                            }
                                                            if (s == "q")
                                                            {
                                                                sw.WriteLine("M98 P5043");
                                                                if (i7 < 43)
                                                                {
                                                                    i7 = 43;
                                                                }

                                                            }
                                                            if (s == "r")
                                                            {
                                                                sw.WriteLine("M98 P5044");
                                                                if (i7 < 44)
                                                                {
                                                                    i7 = 44;
                                                                }

                                                            }
                                                            if (s == "s")
                                                            {
                                                                sw.WriteLine("M98 P5045");
                                                                if (i7 < 45)
                                                                {
                                                                    i7 = 45;
                                                                }

                                                            }
                                                            if (s == "t")
                                                            {
                                                                sw.WriteLine("M98 P5046");
                                                                if (i7 < 46)
                                                                {
                                                                    i7 = 46;
                                                                }

                                                            }
                                                            if (s == "u")
                                                            {
                                                                sw.WriteLine("M98 P5047");
                                                                if (i7 < 47)
                                                                {
                                                                    i7 = 47;
                                                                }

                                                            }
                                                            if (s == "v")
                                                            {
                                                                sw.WriteLine("M98 P5048");
                                                                if (i7 < 48)
                                                                {
                                                                    i7 = 48;
                                                                }

                                                            }
                                                            if (s == "w")
                                                            {
                                                                sw.WriteLine("M98 P5049");
                                                                if (i7 < 49)
                                                                {
                                                                    i7 = 49;
                                                                }

                                                            }
                                                            if (s == "x")
                                                            {
                                                                sw.WriteLine("M98 P5050");
                                                                if (i7 < 50)
                                                                {
                                                                    i7 = 50;
                                                                }

                                                            }
                                                            if (s == "y")
                                                            {
                                                                sw.WriteLine("M98 P5051");
                                                                if (i7 < 51)
                                                                {
                                                                    i7 = 51;
                                                                }

                                                            }
                                                            if (s == "z")
                                                            {
                                                                // z is index 52, the largest value i7 can reach,
                                                                // which keeps the later letter lookup inside s1.
                                                                sw.WriteLine("M98 P5052");
                                                                if (i7 < 52)
                                                                {
                                                                    i7 = 52;
                                                                }

                                                            }




                                                        }

                                                    }

                                                }
                                                // Reset so the next line starts a new nine-line
                                                // record.
                                                i1 = 0;

                                            }


                                        }

                                        // M99 closes each tool's block. It is written once per
                                        // tool number even when no record matched, and then the
                                        // block is just M99 and a blank line.
                                        sw.WriteLine("M99");
                                        sw.WriteLine("");

                                    }


                                    ////////////////工具毎のサブプログラム作成

                                    for (i1 = 1; i1 <= i7; i1++)
                                    {
                                         // Subprograms are written for every index from 1 to i7,
                                         // including letters no step called: with calls to A and C
                                         // only, O5001, O5002 and O5003 are all written. The
                                         // header is O500 plus the index below 10 and O50 plus the
                                         // index from 10 on, so 3 gives O5003 and 12 gives O5012,
                                         // matching the M98 P numbers. If no step has a letter, i7
                                         // is 0 and no subprogram is written.
                                         if (i1 < 10)
                                        {
                                            sw.WriteLine("O500" + i1.ToString());
                                        
                                        }
                                         if (i1 >= 10) 
                                        {
                                            sw.WriteLine("O50" + i1.ToString());
                                       
                                        }
                                        // i1 is at most 52, so this index stays inside s1; i1 = 27
                                        // gives "a".
                                        string s14 = s1.Substring(i1-1, 1);//副プログラムのアルファベット


                                        // Coordinate texts are scanned in List1 order, so the X/Y
                                        // lines keep the reversed selection order.
                                        foreach (string str in List1)
                                        {

                                            // The first character must equal the letter exactly;
                                            // string == is ordinal, so a text starting with "a"
                                            // never lands in the "A" subprogram.
                                            if (str.Substring(0, 1) == s14 && str.Length > 20 && double.TryParse(str.Substring(10, 9), out double xVal) && double.TryParse(str.Substring(20), out double yVal))
                                            {

                                                // Coordinate texts have a fixed column layout: the
                                                // first character is the letter, characters 10 to 18
                                                // hold X and everything from character 20 on holds
                                                // Y. Both are written with three decimals. A text
                                                // shorter than 21 characters or with non-numeric
                                                // columns is skipped.
                                                sw.WriteLine("X{0:0.000}Y{1:0.000}", xVal, yVal);


                                            }


                                        }

                                        // M99 returns from each subprogram; a subprogram with no
                                        // matching coordinates holds only its O header and M99.
                                        sw.WriteLine("M99");
                                        sw.WriteLine("");


                                   }


                                    // Closing flushes all output; the using block's Dispose
                                    // afterwards has nothing left to write.
                                    sw.Close();

            
                                }
                              
                            }
                          

                        }
                      
                    }

                }
                catch (GrxCAD.Runtime.Exception ex)
                {
                    // Only CAD runtime exceptions are caught here; exceptions of other types from
                    // file access or number parsing are not handled by this block.
                    ed.WriteMessage(ex.Message);

                }

                // The closing messages are printed after every path that does not return early,
                // including cancelled selections and prompts.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-ANA1");
                ed.WriteMessage("\n終了します");

            }
            else
            {
                // Shown instead of running any part of the command when the current month is not
                // one of those allowed at the top.
                MessageBox.Show( "体験期限が過ぎました","体験版");


            }

        }




     //回転の関数を作成してつたう
   //---------------　中心から距離rで角度_THがSの位置の座標を求める　-----------------
        static Point2d Polar2Points(Point2d pPt, double dAng, double dDist)
        {
            // The angle is used directly by Math.Cos and Math.Sin, so it is in radians. For
            // example, a point at (0,0) with angle π/2 and distance 10 gives about (0,10).
            //                    'ポイントのX座標＝元点のX座標＋距離＊COS（角度）
            //                    '　　　　　　Ｙ座標＝元点のＹ座標＋距離＊SIN（角度）
            return new Point2d(pPt.X + dDist * Math.Cos(dAng),
                pPt.Y + dDist * Math.Sin(dAng));
        }

        //回転の関数を作成してつたう
   //---------------　中心から距離rで角度_THがSの位置の座標を求める　-----------------
        static Point3d Polar3Points(Point3d pPt, double dAng, double dDist)
        {
           
            // Same computation as Polar2Points, with the angle in radians and Z copied from the
            // base point. For example, (1,2,5) with angle 0 and distance 3 gives (4,2,5).
            return new Point3d(pPt.X + dDist * Math.Cos(dAng),
                pPt.Y + dDist * Math.Sin(dAng),
                pPt.Z);
        }


    }
}
