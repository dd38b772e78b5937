/*
 * Flattens an NC program built from subprograms into one program, with each body written inline
 * and a tool-change block for each group. It runs as a CAD command. ConvertSubprograms first
 * compares the current year and month with a fixed usage window. It then asks for a dummy-tool
 * mode, a source file and an output file, and shows Form6 when the output file already exists. One
 * pass over the source lines sorts them into start blocks holding S, F and T words, a skeleton of
 * M98, Z and M99 lines, and one list per subprogram O5001 to O5052 holding that body's lines that
 * contain X. A second pass walks the skeleton, writes a tool header before the first G line of
 * each group, copies the G lines and writes the stored body for every P50xx reference. The integer
 * temp2 tracks the open subprogram while reading and whether a group is open while writing, and a
 * fixed trailer with M30 closes the file.
 */
using System;
using System.Collections.Generic;
using GrxCAD.ApplicationServices;
using GrxCAD.EditorInput;
using GrxCAD.DatabaseServices;
using GrxCAD.Geometry;
using GrxCAD.Runtime;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using Application = GrxCAD.ApplicationServices.Application;

namespace selrenex
{
    /// <summary>
    /// Command class for the NC-ana2 command. It inherits Form1, and all of its work happens in
    /// ConvertSubprograms below.
    /// </summary>
    public partial class CuttingPathPlugin: Form1
    {
        
        /// <summary>
        /// Runs as the NC-ana2 command. Every early return exits before a file is written. The
        /// closing messages at the end print only when the method falls through, which happens
        /// after a finished conversion or after the expiry message box.
        /// </summary>
        [CommandMethod("NC-ana2")]
        public void ConvertSubprograms()
        {
            //-------------------------------------------------------------------------------
            //パラメータ
            //-------------------------------------------------------------------------------

            Form6 form = new Form6();
            // The document with focus supplies the editor used for everything the user sees during
            // the command.
            Document doc = Application.DocumentManager.MdiActiveDocument;

            Database db = doc.Database;
            // All prompts, file dialogs and status messages go through this editor.
            Editor ed = doc.Editor;


            // The local clock supplies the year and month for the usage check below; nothing in
            // the conversion itself depends on the time.
            DateTime dt = DateTime.Now;

            // Only year and month are taken, so the day does not matter: a whole month is either
            // inside the window or outside it.
            int y = dt.Year;
            int m = dt.Month;

            //-------------------------------------------------------------------------------
            //使用期限の確認
            int temp = 0;
            // temp2 serves two phases. While reading it is 0 outside any subprogram and 1 to 52
            // while the body of O5001 to O5052 is being read. It is reset to 0 before writing,
            // where 0 means the next G line opens a new group and 1 means a group is open.
            int temp2 = 0;
            // sectionNumber counts the machining groups that have been started, so the first group is 1.
            int sectionNumber = 0;
            // toolLineNumber is the position of the start block currently being examined while the start
            // blocks are scanned for the one matching sectionNumber.
            int toolLineNumber = 0;
            // toolBlockWritten stays 0 until the first tool-change header is written. The first header omits
            // the spindle stop and coolant off, because nothing is running yet.
            int toolBlockWritten = 0;
            //-------------------------------------------------------------------------------
            //条件
            if (y == 2025 && m == 1 && temp == 0)
            {
                // temp becomes 1 only when the clock falls in one of the two checked months. Any
                // other year or month leaves it at 0, and the command then only shows the expiry
                // message.
                temp = 1;
            }
            if (y == 2025 && m == 2 && temp == 0)
            {
                temp = 1;
            }
            // Everything from the prompts to the file writing runs only inside this branch.
            if (temp == 1)
            {
                //-------------------------------------------------------------------------------
                //ダミー工具設定
                //-------------------------------------------------------------------------------
                PromptDoubleOptions dummyToolOptions = new PromptDoubleOptions("\nダミー工具の設定は < なし--0 or あり(T00)--1 or あり(T99)--2 >:");
                // The answer is read as a double and later compared with exactly 1 and 2. A value
                // of 0, or any other number such as 3 or 1.5, writes no dummy tool lines anywhere
                // in the output.
                PromptDoubleResult dummyToolResult = ed.GetDouble(dummyToolOptions);
                // A cancelled prompt gives a status other than OK, and the command ends before any
                // file is chosen.
                if (dummyToolResult.Status == PromptStatus.OK)
                {
                    // The chosen mode is echoed back as a number so the user can confirm it before
                    // picking files.
                    ed.WriteMessage("\nダミー工具の設定は {0} です", dummyToolResult.Value);
                }
                else
                {
                    // The status name is echoed so the user sees why the command stopped.
                    ed.WriteMessage("\nステータス {0}", dummyToolResult.Status);
                    return;
                }

                ed.WriteMessage("\nサブプログラム変換ＮＣデータ作成プログラム");
                // The source file is read in full later, so this dialog has to name a readable
                // file.
                PromptFileNameResult sourceFileResult = ed.GetFileNameForOpen("元ファイル(ｻﾌﾞﾌﾟﾛｸﾞﾗﾑ)を選択");
                if (sourceFileResult.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("\nステータス {0}", sourceFileResult.Status);
                    // The output path is also chosen with an open-file dialog. Its name is echoed
                    // before its status is known, so the echo appears even when this prompt was
                    // not completed.
                    PromptFileNameResult outputFileResult = ed.GetFileNameForOpen("変換ファイルを");
                    ed.WriteMessage("\nﾌｧｲﾙ名： {0}", outputFileResult.StringResult);
                    // Form6 receives the output path in testData111 before any dialog is shown.
                    // This assignment runs whatever status the output prompt returned.
                    form.testData111 = outputFileResult.StringResult;
                    // ファイルが存在しているとき、warningを表示
                    if (System.IO.File.Exists(outputFileResult.StringResult))
                    {
                        // The form appears only when the chosen output file already exists,
                        // because the writer further down creates or overwrites that file. Any
                        // result other than Cancel continues, and the old contents are then
                        // replaced.
                        DialogResult result = Application.ShowModalDialog(form);
                        // The form is disposed as soon as the modal dialog returns. It is not
                        // shown again during this command.
                        form.Dispose();
                        if (result == DialogResult.Cancel)
                        {
                            // Cancel leaves the existing output file untouched, because nothing
                            // has been opened for writing yet.
                            ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                            return;
                        }

                    }

                    // A failed or cancelled output prompt ends the command in the else branch
                    // without reading the source.
                    if (outputFileResult.Status == PromptStatus.OK)
                    {
                        // Reaching this point means both file prompts returned OK and any
                        // overwrite dialog was not cancelled.
                        ed.WriteMessage("\nステータス {0}", outputFileResult.Status);
                        // The whole source is held in memory so that one pass can classify every
                        // line before any output is written.
                        List<string> sourceLines = new List<string>();
                        // A StreamReader built from a path alone decodes as UTF-8 unless a byte
                        // order mark names another encoding. ReadLine strips line endings, so the
                        // header tests below compare bare text.
                        using (StreamReader sr = new StreamReader(sourceFileResult.StringResult))
                        {
                            string line;
                            // ReadLine returns null at end of file. An empty file gives an empty
                            // list, and the output then holds only the two percent lines and the
                            // fixed trailer.
                            while ((line = sr.ReadLine()) != null)
                            {
                                // Lines are stored without trimming. Leading or trailing spaces
                                // stay and take part in the exact-equality header tests below.
                                sourceLines.Add(line);
                            }

                            sr.Close();
                        }
                        //イニシャル(Ｓ指令とＴ指令)
                        List<string> kaisi = new List<string> { };
                        //基本プログラム
                        List<string> mainProgramLines = new List<string>();
                        // kisyo2 to kisyo53 hold the bodies of O5001 to O5052, and each list
                        // number is one above its subprogram number: kisyo2 belongs to O5001 and
                        // kisyo11 to O5010. The same list is written wherever a skeleton line
                        // refers to that P number.
                        List<string> kisyo2 = new List<string> { };
                        List<string> kisyo3 = new List<string> { };
                        List<string> kisyo4 = new List<string> { };
                        List<string> kisyo5 = new List<string> { };
                        List<string> kisyo6 = new List<string> { };
                        List<string> kisyo7 = new List<string> { };
                        List<string> kisyo8 = new List<string> { };
                        List<string> kisyo9 = new List<string> { };
                        List<string> kisyo10 = new List<string> { };
                        List<string> kisyo11 = new List<string> { };
                        List<string> kisyo12 = new List<string> { };
                        List<string> kisyo13 = new List<string> { };
                        List<string> kisyo14 = new List<string> { };
                        List<string> kisyo15 = new List<string> { };
                        List<string> kisyo16 = new List<string> { };
                        List<string> kisyo17 = new List<string> { };
                        List<string> kisyo18 = new List<string> { };
                        List<string> kisyo19 = new List<string> { };
                        List<string> kisyo20 = new List<string> { };
                        List<string> kisyo21 = new List<string> { };
                        List<string> kisyo22 = new List<string> { };
                        List<string> kisyo23 = new List<string> { };
                        List<string> kisyo24 = new List<string> { };
                        List<string> kisyo25 = new List<string> { };
                        List<string> kisyo26 = new List<string> { };
                        List<string> kisyo27 = new List<string> { };
                        List<string> kisyo28 = new List<string> { };
                        List<string> kisyo29 = new List<string> { };
                        List<string> kisyo30 = new List<string> { };
                        List<string> kisyo31 = new List<string> { };
                        List<string> kisyo32 = new List<string> { };
                        List<string> kisyo33 = new List<string> { };
                        List<string> kisyo34 = new List<string> { };
                        // A list stays empty when its header never appears in the source. For
                        // example, kisyo35 stays empty without an O5034 line, and a P5034
                        // reference then writes nothing.
                        List<string> kisyo35 = new List<string> { };
                        List<string> kisyo36 = new List<string> { };
                        List<string> kisyo37 = new List<string> { };
                        List<string> kisyo38 = new List<string> { };
                        List<string> kisyo39 = new List<string> { };
                        List<string> kisyo40 = new List<string> { };
                        List<string> kisyo41 = new List<string> { };
                        List<string> kisyo42 = new List<string> { };
                        List<string> kisyo43 = new List<string> { };
                        List<string> kisyo44 = new List<string> { };
                        List<string> kisyo45 = new List<string> { };
                        List<string> kisyo46 = new List<string> { };
                        List<string> kisyo47 = new List<string> { };
                        List<string> kisyo48 = new List<string> { };
                        List<string> kisyo49 = new List<string> { };
                        List<string> kisyo50 = new List<string> { };
                        List<string> kisyo51 = new List<string> { };
                        List<string> kisyo52 = new List<string> { };
                        // kisyo53 is the last list and belongs to O5052. Subprogram numbers above
                        // O5052 have no list, so their bodies are never stored.
                        List<string> kisyo53 = new List<string> { };
                        // Each line goes through every test in turn, so one line can land in
                        // several places. For example, a line with S, F, T and X inside a
                        // subprogram becomes both a start block and part of that subprogram's
                        // body.
                        foreach (string line in sourceLines)
                        {
                            // IndexOf > 0, not >= 0, so a line that starts with S or F does not
                            // count. Only lines that contain both S and F further in become start
                            // blocks. Their order in the file is the order in which they are
                            // paired with the machining groups. A line without a T word names no
                            // tool and is skipped.
                            if (line.IndexOf("S") > 0 && line.IndexOf("F") > 0 && line.IndexOf("T") >= 0)
                            {
                                // Start blocks are kept verbatim. Only the first T and the first S
                                // in each are used later, when the tool header is built.
                                kaisi.Add(line);
                            }
                            // mainProgramLines becomes the main program skeleton. It holds M98 calls, lines
                            // with a Z after the first column, and M99 lines, in file order. A
                            // line that matches several tests, for example one with both Z and
                            // M98, is added once.
                            if (line.Contains("M98"))
                            {
                                // M98 lines are taken from anywhere in the file, including inside
                                // a subprogram body, because this branch does not look at temp2.
                                mainProgramLines.Add(line);
                            }
                            // Z must not be the first character (> 0). Z lines inside a
                            // subprogram body are left to that subprogram and do not reach the
                            // skeleton.
                            else if (line.IndexOf("Z") > 0 && temp2 == 0)
                            {
                                // Example: with temp2 at 0, "G00 Z50." is added here. After an
                                // "O5001" line the same text is skipped by this branch, because
                                // temp2 is then 1.
                                mainProgramLines.Add(line);
                            }
                            else if (line.Contains("M99"))
                            {
                                // M99 lines reach the skeleton whether or not a subprogram is
                                // open. During output, a skeleton line that is exactly "M99"
                                // closes the current group.
                                mainProgramLines.Add(line);
                                // The reset runs before the header and body tests further down
                                // this iteration. That ends collection for the open subprogram, so
                                // the M99 line itself never enters a body list, even if it
                                // contains X.
                                temp2 = 0;
                            }
                            //5001の読み込み
                            if ("O5001" == line)
                            {
                                // Header lines are matched by full-line equality. "O5001 " with a
                                // trailing space or "O5001(ABC)" does not switch the subprogram,
                                // and its lines are not collected.
                                temp2 = 1;
                            }
                            // Once a header is seen, temp2 keeps that number until the
                            // subprogram's M99. Every line containing X (at any position) in
                            // between goes to the same list. Lines outside a subprogram are not
                            // collected here.
                            if (temp2 == 1)
                            {
                                // Unlike the S, F and Z tests, X counts at any position, including
                                // the first, so a line such as "X10.Y5." is kept. Body lines
                                // without X, such as a pure Z move, appear nowhere in the output
                                // unless they carry M98 or M99 and so reach the skeleton.
                                if (line.IndexOf("X") >= 0)
                                {
                                    // Lines are stored exactly as read, so sequence numbers,
                                    // spacing and comments inside them are copied into the output
                                    // unchanged.
                                    kisyo2.Add(line);
                                }
                            }
                            //-------------------
                            //5002の読み込み
                            if ("O5002" == line)
                            {
                                // A header seen while another subprogram is still open simply
                                // overwrites temp2. Later lines go to the new list, and the
                                // earlier body ends at that point, since nesting is not tracked.
                                temp2 = 2;
                            }
                            if (temp2 == 2)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    // If the same header occurs twice in the file, both bodies
                                    // append to this one list, and every P5002 reference writes
                                    // them together.
                                    kisyo3.Add(line);
                                }
                            }
                            //-------------------
                            //5003の読み込み
                            if ("O5003" == line)
                            {
                                // The header line contains no X, so setting temp2 and then testing
                                // it in the same iteration never stores the header itself.
                                temp2 = 3;
                            }
                            if (temp2 == 3)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo4.Add(line);
                                }
                            }
                            //-------------------
                            //5004の読み込み
                            if ("O5004" == line)
                            {
                                // Only one header can equal the current line, so at most one of
                                // these assignments happens per line. Only the list whose number
                                // matches temp2 receives the line.
                                temp2 = 4;
                            }
                            if (temp2 == 4)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo5.Add(line);
                                }
                            }
                            //-------------------
                            //5005の読み込み
                            if ("O5005" == line)
                            {
                                // Header matching is case-sensitive string equality, so a
                                // lower-case "o5005" does not open this body.
                                temp2 = 5;
                            }
                            if (temp2 == 5)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo6.Add(line);
                                }
                            }
                            //-------------------
                            //5006の読み込み
                            if ("O5006" == line)
                            {
                                // A header outside O5001 to O5052 leaves temp2 unchanged. If no
                                // subprogram is open, that body's Z, M98 and M99 lines are treated
                                // as main program. If one is open, its X lines keep going to the
                                // open list.
                                temp2 = 6;
                            }
                            if (temp2 == 6)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo7.Add(line);
                                }
                            }
                            //-------------------
                            //5007の読み込み
                            if ("O5007" == line)
                            {
                                // An empty line contains none of the letters searched for, so it
                                // is never stored anywhere.
                                temp2 = 7;
                            }
                            if (temp2 == 7)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo8.Add(line);
                                }
                            }
                            //-------------------
                            //5008の読み込み
                            if ("O5008" == line)
                            {
                                temp2 = 8;
                            }
                            if (temp2 == 8)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo9.Add(line);
                                }
                            }
                            //-------------------
                            //5009の読み込み
                            if ("O5009" == line)
                            {
                                temp2 = 9;
                            }
                            if (temp2 == 9)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo10.Add(line);
                                }
                            }
                            //-------------------
                            //5010の読み込み
                            if ("O5010" == line)
                            {
                                // temp2 takes the last two digits of the header as its value, here
                                // 10 for O5010, while the list is numbered one higher.
                                temp2 = 10;
                            }
                            if (temp2 == 10)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo11.Add(line);
                                }
                            }
                            //-------------------
                            //5011の読み込み
                            if ("O5011" == line)
                            {
                                temp2 = 11;
                            }
                            if (temp2 == 11)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo12.Add(line);
                                }
                            }
                            //-------------------
                            //5012の読み込み
                            if ("O5012" == line)
                            {
                                temp2 = 12;
                            }
                            if (temp2 == 12)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo13.Add(line);
                                }
                            }
                            //-------------------
                            //5013の読み込み
                            if ("O5013" == line)
                            {
                                temp2 = 13;
                            }
                            if (temp2 == 13)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo14.Add(line);
                                }
                            }
                            //-------------------
                            //5014の読み込み
                            if ("O5014" == line)
                            {
                                temp2 = 14;
                            }
                            if (temp2 == 14)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo15.Add(line);
                                }
                            }
                            //-------------------
                            //5015の読み込み
                            if ("O5015" == line)
                            {
                                temp2 = 15;
                            }
                            if (temp2 == 15)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo16.Add(line);
                                }
                            }
                            //-------------------
                            //5016の読み込み
                            if ("O5016" == line)
                            {
                                temp2 = 16;
                            }
                            if (temp2 == 16)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo17.Add(line);
                                }
                            }
                            //-------------------
                            //5017の読み込み
                            if ("O5017" == line)
                            {
                                temp2 = 17;
                            }
                            if (temp2 == 17)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo18.Add(line);
                                }
                            }
                            //-------------------
                            //5018の読み込み
                            if ("O5018" == line)
                            {
                                temp2 = 18;
                            }
                            if (temp2 == 18)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo19.Add(line);
                                }
                            }
                            //-------------------
                            //5019の読み込み
                            if ("O5019" == line)
                            {
                                temp2 = 19;
                            }
                            if (temp2 == 19)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo20.Add(line);
                                }
                            }
                            //-------------------
                            //5020の読み込み
                            if ("O5020" == line)
                            {
                                temp2 = 20;
                            }
                            if (temp2 == 20)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo21.Add(line);
                                }
                            }
                            //-------------------
                            //5021の読み込み
                            if ("O5021" == line)
                            {
                                temp2 = 21;
                            }
                            if (temp2 == 21)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo22.Add(line);
                                }
                            }
                            //-------------------
                            //5022の読み込み
                            if ("O5022" == line)
                            {
                                temp2 = 22;
                            }
                            if (temp2 == 22)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo23.Add(line);
                                }
                            }
                            //-------------------
                            //5023の読み込み
                            if ("O5023" == line)
                            {
                                temp2 = 23;
                            }
                            if (temp2 == 23)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo24.Add(line);
                                }
                            }
                            //-------------------
                            //5024の読み込み
                            if ("O5024" == line)
                            {
                                temp2 = 24;
                            }
                            if (temp2 == 24)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo25.Add(line);
                                }
                            }
                            //-------------------
                            //5025の読み込み
                            if ("O5025" == line)
                            {
                                temp2 = 25;
                            }
                            if (temp2 == 25)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo26.Add(line);
                                }
                            }
                            //-------------------
                            //5026の読み込み
                            if ("O5026" == line)
                            {
                                temp2 = 26;
                            }
                            if (temp2 == 26)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo27.Add(line);
                                }
                            }
                            //-------------------
                            //5027の読み込み
                            if ("O5027" == line)
                            {
                                temp2 = 27;
                            }
                            if (temp2 == 27)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo28.Add(line);
                                }
                            }
                            //-------------------
                            //5028の読み込み
                            if ("O5028" == line)
                            {
                                temp2 = 28;
                            }
                            if (temp2 == 28)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo29.Add(line);
                                }
                            }
                            //-------------------
                            //5029の読み込み
                            if ("O5029" == line)
                            {
                                temp2 = 29;
                            }
                            if (temp2 == 29)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo30.Add(line);
                                }
                            }
                            //-------------------
                            //5030の読み込み
                            if ("O5030" == line)
                            {
                                temp2 = 30;
                            }
                            if (temp2 == 30)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo31.Add(line);
                                }
                            }
                            //-------------------
                            //5031の読み込み
                            if ("O5031" == line)
                            {
                                temp2 = 31;
                            }
                            if (temp2 == 31)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo32.Add(line);
                                }
                            }
                            //-------------------
                            //5032の読み込み
                            if ("O5032" == line)
                            {
                                temp2 = 32;
                            }
                            if (temp2 == 32)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo33.Add(line);
                                }
                            }
                            //-------------------
                            //5033の読み込み
                            if ("O5033" == line)
                            {
                                temp2 = 33;
                            }
                            if (temp2 == 33)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo34.Add(line);
                                }
                            }
                            //-------------------
                            //5034の読み込み
                            if ("O5034" == line)
                            {
                                temp2 = 34;
                            }
                            if (temp2 == 34)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo35.Add(line);
                                }
                            }
                            //-------------------
                            //5035の読み込み
                            if ("O5035" == line)
                            {
                                temp2 = 35;
                            }
                            if (temp2 == 35)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo36.Add(line);
                                }
                            }
                            //-------------------
                            //5036の読み込み
                            if ("O5036" == line)
                            {
                                temp2 = 36;
                            }
                            if (temp2 == 36)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo37.Add(line);
                                }
                            }
                            //-------------------
                            //5037の読み込み
                            if ("O5037" == line)
                            {
                                temp2 = 37;
                            }
                            if (temp2 == 37)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo38.Add(line);
                                }
                            }
                            //-------------------
                            //5038の読み込み
                            if ("O5038" == line)
                            {
                                temp2 = 38;
                            }
                            if (temp2 == 38)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo39.Add(line);
                                }
                            }
                            //-------------------
                            //5039の読み込み
                            if ("O5039" == line)
                            {
                                temp2 = 39;
                            }
                            if (temp2 == 39)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo40.Add(line);
                                }
                            }
                            //-------------------
                            //5040の読み込み
                            if ("O5040" == line)
                            {
                                temp2 = 40;
                            }
                            if (temp2 == 40)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo41.Add(line);
                                }
                            }
                            //-------------------
                            //5041の読み込み
                            if ("O5041" == line)
                            {
                                temp2 = 41;
                            }
                            if (temp2 == 41)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo42.Add(line);
                                }
                            }
                            //-------------------
                            //5042の読み込み
                            if ("O5042" == line)
                            {
                                temp2 = 42;
                            }
                            if (temp2 == 42)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo43.Add(line);
                                }
                            }
                            //-------------------
                            //5043の読み込み
                            if ("O5043" == line)
                            {
                                temp2 = 43;
                            }
                            if (temp2 == 43)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo44.Add(line);
                                }
                            }
                            //-------------------
                            //5044の読み込み
                            if ("O5044" == line)
                            {
                                temp2 = 44;
                            }
                            if (temp2 == 44)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo45.Add(line);
                                }
                            }
                            //-------------------
                            //5045の読み込み
                            if ("O5045" == line)
                            {
                                temp2 = 45;
                            }
                            if (temp2 == 45)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo46.Add(line);
                                }
                            }
                            //-------------------
                            //5046の読み込み
                            if ("O5046" == line)
                            {
                                temp2 = 46;
                            }
                            if (temp2 == 46)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo47.Add(line);
                                }
                            }
                            //-------------------
                            //5047の読み込み
                            if ("O5047" == line)
                            {
                                temp2 = 47;
                            }
                            if (temp2 == 47)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo48.Add(line);
                                }
                            }
                            //-------------------
                            //5048の読み込み
                            if ("O5048" == line)
                            {
                                temp2 = 48;
                            }
                            if (temp2 == 48)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo49.Add(line);
                                }
                            }
                            //-------------------
                            //5049の読み込み
                            if ("O5049" == line)
                            {
                                temp2 = 49;
                            }
                            if (temp2 == 49)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo50.Add(line);
                                }
                            }
                            //-------------------
                            //5050の読み込み
                            if ("O5050" == line)
                            {
                                temp2 = 50;
                            }
                            if (temp2 == 50)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo51.Add(line);
                                }
                            }
                            //-------------------
                            //5051の読み込み
                            if ("O5051" == line)
                            {
                                temp2 = 51;
                            }
                            if (temp2 == 51)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    kisyo52.Add(line);
                                }
                            }
                            //-------------------
                            //5052の読み込み
                            if ("O5052" == line)
                            {
                                temp2 = 52;
                            }
                            if (temp2 == 52)
                            {
                                if (line.IndexOf("X") >= 0)
                                {
                                    // After the last line, temp2 may still hold a subprogram
                                    // number if the final body had no M99. It is cleared just
                                    // below, before writing starts.
                                    kisyo53.Add(line);
                                }
                            }
                        }
                        //-------------------
                        //出力処理
                        //-------------------
                        temp2 = 0;
                        // With only a path, the writer creates the file or replaces it completely
                        // and writes UTF-8 without a byte order mark. The using block closes the
                        // file even if a write throws.
                        using (StreamWriter sw = new StreamWriter(outputFileResult.StringResult))
                        {

                            // sectionNumber restarts at 0, so the first group found takes the
                            // first start block.
                            sectionNumber = 0;
                            // The output opens with a percent line of its own. Percent lines from
                            // the source match no skeleton or body test, so they never appear in
                            // the output.
                            sw.WriteLine("%");
                            // Skeleton lines are not written just for being in the skeleton. Only
                            // those containing G are copied, while M lines trigger body output or
                            // close a group. Example: the skeleton "G00 Z50.", "M98 P5001", "M99",
                            // "G00 Z30." gives header 1, "G00 Z50.", the O5001 body, then header 2
                            // and "G00 Z30.".
                            foreach (string line in mainProgramLines)
                            {

                                // A G anywhere in the line counts. A Z line without a G word is
                                // neither written nor able to start a group.
                                if (line.IndexOf("G") >= 0)
                                {
                                    // The position counter restarts for every G line, so each scan
                                    // of the start blocks counts from the first entry.
                                    toolLineNumber = 0;
                                    // Only the first G line after a reset opens a group. Later G
                                    // lines in the same group are copied without a new header.
                                    if (temp2 == 0)
                                    {
                                        // sectionNumber only grows during output, so groups and
                                        // start blocks are paired strictly by order of appearance.
                                        sectionNumber += 1;



                                        // The scan looks for the sectionNumber-th start block. Example: on
                                        // the third group, the third collected S/F line supplies
                                        // the tool. If there are fewer start blocks than groups,
                                        // that group gets no header at all.
                                        foreach (string line1 in kaisi)
                                        {
                                            // The scan runs over all start blocks even after a
                                            // match. Only the entry whose position equals
                                            // sectionNumber writes anything.
                                            toolLineNumber += 1;
                                            if (sectionNumber == toolLineNumber)
                                            {
                                                // The first header actually written gets the short
                                                // form. If the first group has no start block, the
                                                // short form goes to the first later group that has
                                                // one.
                                                if (toolBlockWritten == 0)
                                                {
                                                    sw.WriteLine("G91 G28 Z0");
                                                    sw.WriteLine("G49");
                                                    // Dummy mode 1 loads T00 with its own M06 before the
                                                    // real tool is called.
                                                    if (dummyToolResult.Value == 1)
                                                    {
                                                        sw.WriteLine("T00");
                                                        sw.WriteLine("M06");
                                                    }
                                                    if (dummyToolResult.Value == 2)
                                                    {
                                                        sw.WriteLine("T99");
                                                    }
                                                    // Once this flag is set, every later header includes
                                                    // the spindle-stop and coolant-off lines.
                                                    toolBlockWritten = 1;
                                                }
                                                else
                                                {
                                                    // Each later header first ends the previous group.
                                                    // G80 and G40 cancel the canned cycle and cutter
                                                    // compensation, and M05 stops the spindle before
                                                    // coolant off.
                                                    sw.WriteLine("G80 G40 M05");
                                                    sw.WriteLine("M09");
                                                    // G91 G28 Z0 returns Z to the reference point in
                                                    // incremental mode, and G49 cancels the length
                                                    // offset before the next tool is loaded.
                                                    sw.WriteLine("G91 G28 Z0");
                                                    sw.WriteLine("G49");
                                                    if (dummyToolResult.Value == 1)
                                                    {
                                                        sw.WriteLine("T00");
                                                        sw.WriteLine("M06");
                                                    }
                                                    if (dummyToolResult.Value == 2)
                                                    {
                                                        sw.WriteLine("T99");
                                                        sw.WriteLine("M06");
                                                    }
                                                }
                                                // Takes "T" and the next two characters. Example:
                                                // "N10 S1200 F300 T05" gives "T05". At the end of the
                                                // line it takes what is left, so "... T5" gives "T5".
                                                sw.WriteLine(line1.Substring(line1.IndexOf("T"), Math.Min(3, line1.Length - line1.IndexOf("T"))));
                                                // M06 follows the tool word, so the tool taken from
                                                // the start block is the one changed in. If T is the
                                                // last character of the start block, the tool word
                                                // above is only "T", and the offset line after M03
                                                // ends in a bare "H".
                                                sw.WriteLine("M06");
                                                // Everything from the first S of the start block to
                                                // its end is appended. Example: "N10 S1200 F300 T05"
                                                // gives "G90 G00 G54 X0Y0 S1200 F300 T05", so the
                                                // feed and tool words travel with the spindle speed.
                                                sw.WriteLine("G90 G00 G54 X0Y0 " + line1.Substring(line1.IndexOf("S")));
                                                // The spindle starts after the positioning line that
                                                // carries the S word.
                                                sw.WriteLine("M03");
                                                // The length offset uses the same digits as the
                                                // tool. In the example this gives "G43 Z100. H05",
                                                // so offset number and tool number always match.
                                                sw.WriteLine("G43 Z100. H" + line1.Substring(line1.IndexOf("T") + 1, Math.Min(2, line1.Length - line1.IndexOf("T") - 1)));
                                                // Coolant comes on after the length offset line. G90
                                                // then restores absolute mode before the group's own
                                                // lines follow.
                                                sw.WriteLine("M08");
                                                sw.WriteLine("G90");
                                            }
                                        }


                                    }
                                    // The G line is written after its header. It is written even
                                    // when no start block was found for this group.
                                    sw.WriteLine(line);
                                    // temp2 is set before the test below, so a G line that also
                                    // contains an M98 reference writes its body in this same
                                    // iteration, right after the line itself.
                                    temp2 = 1;
                                }
                                //--------------------
                                //5001
                                if (temp2 == 1)
                                {
                                    // Body output needs both an open group and an M in the line.
                                    // An M98 line reached while temp2 is 0, before the first G
                                    // line or after a closing M99, writes nothing.
                                    if (line.IndexOf("M") >= 0)
                                    {
                                        // The P test is a plain substring search, so other words
                                        // on the line, such as a repeat count, change nothing.
                                        // Each matching skeleton line writes the body exactly
                                        // once.
                                        if (line.IndexOf("P5001") >= 0)
                                        {
                                            // The body is written in stored order, one output line
                                            // per stored line.
                                            foreach (string line1 in kisyo2)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5002
                                        if (line.IndexOf("P5002") >= 0)
                                        {
                                            // When two skeleton lines both refer to P5002, the
                                            // body is written twice, once at each reference.
                                            foreach (string line1 in kisyo3)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5003
                                        if (line.IndexOf("P5003") >= 0)
                                        {
                                            // A reference to a subprogram whose header never
                                            // appeared in the source writes nothing, because its
                                            // list is still empty.
                                            foreach (string line1 in kisyo4)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5004
                                        if (line.IndexOf("P5004") >= 0)
                                        {
                                            // If one line names two subprograms, both bodies are
                                            // written in the order of these tests, lower number
                                            // first, not in the order the words appear on the
                                            // line.
                                            foreach (string line1 in kisyo5)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5005
                                        if (line.IndexOf("P5005") >= 0)
                                        {
                                            // The M98 line itself reaches the output only if it
                                            // contains G, through the branch above; otherwise only
                                            // its body appears.
                                            foreach (string line1 in kisyo6)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5006
                                        if (line.IndexOf("P5006") >= 0)
                                        {
                                            foreach (string line1 in kisyo7)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5007
                                        if (line.IndexOf("P5007") >= 0)
                                        {
                                            foreach (string line1 in kisyo8)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5008
                                        if (line.IndexOf("P5008") >= 0)
                                        {
                                            foreach (string line1 in kisyo9)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5009
                                        if (line.IndexOf("P5009") >= 0)
                                        {
                                            foreach (string line1 in kisyo10)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5010
                                        if (line.IndexOf("P5010") >= 0)
                                        {
                                            // P5010 reads kisyo11, following the offset of one
                                            // between list number and subprogram number.
                                            foreach (string line1 in kisyo11)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5011
                                        if (line.IndexOf("P5011") >= 0)
                                        {
                                            foreach (string line1 in kisyo12)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5012
                                        if (line.IndexOf("P5012") >= 0)
                                        {
                                            foreach (string line1 in kisyo13)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5013
                                        if (line.IndexOf("P5013") >= 0)
                                        {
                                            foreach (string line1 in kisyo14)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5014
                                        if (line.IndexOf("P5014") >= 0)
                                        {
                                            foreach (string line1 in kisyo15)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5015
                                        if (line.IndexOf("P5015") >= 0)
                                        {
                                            foreach (string line1 in kisyo16)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5016
                                        if (line.IndexOf("P5016") >= 0)
                                        {
                                            foreach (string line1 in kisyo17)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5017
                                        if (line.IndexOf("P5017") >= 0)
                                        {
                                            foreach (string line1 in kisyo18)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5018
                                        if (line.IndexOf("P5018") >= 0)
                                        {
                                            foreach (string line1 in kisyo19)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5019
                                        if (line.IndexOf("P5019") >= 0)
                                        {
                                            foreach (string line1 in kisyo20)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5020
                                        if (line.IndexOf("P5020") >= 0)
                                        {
                                            foreach (string line1 in kisyo21)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5021
                                        if (line.IndexOf("P5021") >= 0)
                                        {
                                            foreach (string line1 in kisyo22)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5022
                                        if (line.IndexOf("P5022") >= 0)
                                        {
                                            foreach (string line1 in kisyo23)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5023
                                        if (line.IndexOf("P5023") >= 0)
                                        {
                                            foreach (string line1 in kisyo24)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5024
                                        if (line.IndexOf("P5024") >= 0)
                                        {
                                            foreach (string line1 in kisyo25)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5025
                                        if (line.IndexOf("P5025") >= 0)
                                        {
                                            foreach (string line1 in kisyo26)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5026
                                        if (line.IndexOf("P5026") >= 0)
                                        {
                                            foreach (string line1 in kisyo27)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5027
                                        if (line.IndexOf("P5027") >= 0)
                                        {
                                            foreach (string line1 in kisyo28)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5028
                                        if (line.IndexOf("P5028") >= 0)
                                        {
                                            foreach (string line1 in kisyo29)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5029
                                        if (line.IndexOf("P5029") >= 0)
                                        {
                                            foreach (string line1 in kisyo30)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5030
                                        if (line.IndexOf("P5030") >= 0)
                                        {
                                            foreach (string line1 in kisyo31)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5031
                                        if (line.IndexOf("P5031") >= 0)
                                        {
                                            foreach (string line1 in kisyo32)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5032
                                        if (line.IndexOf("P5032") >= 0)
                                        {
                                            foreach (string line1 in kisyo33)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5033
                                        if (line.IndexOf("P5033") >= 0)
                                        {
                                            foreach (string line1 in kisyo34)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5034
                                        if (line.IndexOf("P5034") >= 0)
                                        {
                                            foreach (string line1 in kisyo35)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5035
                                        if (line.IndexOf("P5035") >= 0)
                                        {
                                            foreach (string line1 in kisyo36)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5036
                                        if (line.IndexOf("P5036") >= 0)
                                        {
                                            foreach (string line1 in kisyo37)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5037
                                        if (line.IndexOf("P5037") >= 0)
                                        {
                                            foreach (string line1 in kisyo38)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5038
                                        if (line.IndexOf("P5038") >= 0)
                                        {
                                            foreach (string line1 in kisyo39)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5039
                                        if (line.IndexOf("P5039") >= 0)
                                        {
                                            foreach (string line1 in kisyo40)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5040
                                        if (line.IndexOf("P5040") >= 0)
                                        {
                                            foreach (string line1 in kisyo41)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5041
                                        if (line.IndexOf("P5041") >= 0)
                                        {
                                            foreach (string line1 in kisyo42)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5042
                                        if (line.IndexOf("P5042") >= 0)
                                        {
                                            foreach (string line1 in kisyo43)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5043
                                        if (line.IndexOf("P5043") >= 0)
                                        {
                                            foreach (string line1 in kisyo44)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5044
                                        if (line.IndexOf("P5044") >= 0)
                                        {
                                            foreach (string line1 in kisyo45)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5045
                                        if (line.IndexOf("P5045") >= 0)
                                        {
                                            foreach (string line1 in kisyo46)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5046
                                        if (line.IndexOf("P5046") >= 0)
                                        {
                                            foreach (string line1 in kisyo47)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5047
                                        if (line.IndexOf("P5047") >= 0)
                                        {
                                            foreach (string line1 in kisyo48)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5048
                                        if (line.IndexOf("P5048") >= 0)
                                        {
                                            foreach (string line1 in kisyo49)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5049
                                        if (line.IndexOf("P5049") >= 0)
                                        {
                                            foreach (string line1 in kisyo50)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5050
                                        if (line.IndexOf("P5050") >= 0)
                                        {
                                            foreach (string line1 in kisyo51)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }

                                        //--------------------
                                        //5051
                                        if (line.IndexOf("P5051") >= 0)
                                        {
                                            foreach (string line1 in kisyo52)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }
                                        //--------------------
                                        //5052
                                        if (line.IndexOf("P5052") >= 0)
                                        {
                                            foreach (string line1 in kisyo53)
                                            {
                                                sw.WriteLine(line1);
                                            }
                                        }





                                        // Only a line equal to "M99" closes the group. "N90 M99"
                                        // or "M99;" keeps the group open, so the next G line is
                                        // copied without a new header.
                                        if (line == "M99")
                                        {
                                            // With temp2 back at 0, the next G line opens a new
                                            // group and takes the next start block.
                                            temp2 = 0;
                                        }
                                    }
                                }
                            }

                            // The trailer is written once after the skeleton, even when no group
                            // was opened. It cancels the cycle, stops spindle and coolant, returns
                            // Z and cancels the length offset, like the opening lines of a later
                            // header.
                            sw.WriteLine("G80 X0Y0");
                            sw.WriteLine("G80 G40 M05");
                            sw.WriteLine("M09");
                            sw.WriteLine("G91 G28 Z0");
                            sw.WriteLine("G49");
                            // Modes 1 and 2 load their dummy tool again at the end, each followed
                            // by M06. Any other mode ends without a tool change.
                            if (dummyToolResult.Value == 1)
                            {
                                sw.WriteLine("T00");
                                sw.WriteLine("M06");
                            }
                            if (dummyToolResult.Value == 2)
                            {
                                sw.WriteLine("T99");
                                sw.WriteLine("M06");
                            }

                            // M30 ends the program, and the closing percent line follows it.
                            sw.WriteLine("M30");
                            sw.WriteLine("%");

                            sw.Close();
                        }


                    }
                    else
                    {
                        // The output prompt did not return OK, so the command stops here, before
                        // the source file is read.
                        ed.WriteMessage("\nステータス {0}", outputFileResult.Status);
                        return;
                    }
                }
                else
                {
                    // Without a source file, nothing else is asked and no output is written.
                    ed.WriteMessage("\nステータス {0}", sourceFileResult.Status);
                    return;
                }
            }
            else
            {
                // Outside the usage window only this box is shown. The method then falls through
                // to the closing messages.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
            }

            // These closing messages appear after a finished conversion or after the expiry box.
            // Every early return above skips them.
            ed.WriteMessage("\n　");

            ed.WriteMessage("\n　");
            ed.WriteMessage("\nNC-ANA2");
            ed.WriteMessage("\n終了します");
        }
    }
}
