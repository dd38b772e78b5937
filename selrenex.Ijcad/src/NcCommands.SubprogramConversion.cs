/*
 * Converts a numerical-control program that calls numbered subprograms into a single program in
 * which each call is followed by the moves of the called subprogram, with tool-change blocks added
 * before each section. A first pass over the source lines sorts them into three groups: spindle
 * and feed lines that carry a tool word (SF), main-program lines (calls, Z moves and M99 ends),
 * and the X-bearing lines of each subprogram O5001 to O5052, kept in one list per number. A second
 * pass writes the output file: each G line that opens a section gets a tool block built from the
 * next SF line, only lines containing G are copied as they are, and an M line that names P50nn is
 * followed by that subprogram's stored lines. The tulush_flag variable is shared by both passes
 * with different meanings and is reset between them. The work runs only when the current-month
 * check sets flag, and the dummy-tool prompt, the source prompt and the output prompt come first,
 * in that order; a failed prompt returns early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.Geometry;
using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.EditorInput;
using System.Windows.Forms;
using System.IO;

namespace selrenex
{
    public partial class NcCommands :
         Form1
    {
        /// <summary>
        /// Registers the method as the CAD host command "NC-ana2", so it runs when that name is
        /// typed at the command line. Everything happens inside this one method, with local
        /// variables only, so each run starts with empty lists and counters.
        /// </summary>
        [CommandMethod("NC-ana2")]
        public void ConvertSubprograms()
        {
            // The confirmation form is created before any prompt but is only shown later, when the
            // chosen output file already exists; it receives the output path through testData111
            // before it is shown.
            Form6 form6 = new Form6();

            // All prompts and status messages go through the editor of whichever drawing is active
            // when the command starts.
            Document doc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            DateTime dtm = DateTime.Now; // 現在時刻を取得

            // Only the year and month of the local clock are used; the day and time are ignored.
            int year = dtm.Year;
            int month = dtm.Month;
            // flag gates the whole conversion: 1 means the prompts and file work run, 0 means only
            // the message box in the final else is shown.
            int flag = 0;
            // The two tests are independent, and either one alone sets flag to 1. For every other
            // year and month flag stays 0, so no prompt appears and no file is read or written.
            if (year == 2025 && month == 1 && flag == 0)
            {
                flag = 1;
            }
            if (year == 2025 && month == 2 && flag == 0)
            {
                flag = 1;
            }

            // In the reading pass tulush_flag holds the number of the subprogram being collected,
            // 1 for O5001 up to 52 for O5052, or 0 when none is open. In the writing pass it is
            // reset and reused as 0 for no open section and 1 for an open section.
            int tulush_flag = 0;
            // Counts the sections opened in the writing pass, starting at 1 for the first G line
            // that opens a section; it picks which SF line supplies the tool block.
            int sectionNumber = 0;
            // Scratch counter for the walk over SF; it is reset at every G line so that each walk
            // starts counting from the first SF line.
            int toolLineNumber = 0;
            // Stays 0 until the first tool block is written and is then 1 for the rest of the run,
            // so only the first block uses the shorter opening sequence.
            int toolBlockWritten = 0;
            // Holds every line of the source file in order; both the sorting loop and nothing else
            // read it.
            List<string> sourceLines = new List<string>();
            // Spindle and feed lines with a tool word, in file order; the nth entry supplies the
            // tool block of the nth section.
            List<string> SF = new List<string>();
            // Lines that drive the writing pass: calls, Z lines outside a subprogram and M99
            // lines, in file order.
            List<string> mainProgramLines = new List<string>();

            // One list per subprogram number, 52 in all, from P5001 to P5052. Each is filled while
            // its O50nn header is open and is written out in full each time an output M line names
            // the matching P number, so a subprogram called three times is written three times.
            List<string> P5001 = new List<string>();
            List<string> P5002 = new List<string>();
            List<string> P5003 = new List<string>();
            List<string> P5004 = new List<string>();
            List<string> P5005 = new List<string>();
            List<string> P5006 = new List<string>();
            List<string> P5007 = new List<string>();
            List<string> P5008 = new List<string>();
            List<string> P5009 = new List<string>();
            List<string> P5010 = new List<string>();
            List<string> P5011 = new List<string>();
            List<string> P5012 = new List<string>();
            List<string> P5013 = new List<string>();
            List<string> P5014 = new List<string>();
            List<string> P5015 = new List<string>();
            List<string> P5016 = new List<string>();
            List<string> P5017 = new List<string>();
            List<string> P5018 = new List<string>();
            List<string> P5019 = new List<string>();
            List<string> P5020 = new List<string>();
            List<string> P5021 = new List<string>();
            List<string> P5022 = new List<string>();
            List<string> P5023 = new List<string>();
            List<string> P5024 = new List<string>();
            List<string> P5025 = new List<string>();
            List<string> P5026 = new List<string>();
            List<string> P5027 = new List<string>();
            List<string> P5028 = new List<string>();
            List<string> P5029 = new List<string>();
            List<string> P5030 = new List<string>();
            List<string> P5031 = new List<string>();
            List<string> P5032 = new List<string>();
            List<string> P5033 = new List<string>();
            List<string> P5034 = new List<string>();
            List<string> P5035 = new List<string>();
            List<string> P5036 = new List<string>();
            List<string> P5037 = new List<string>();
            List<string> P5038 = new List<string>();
            List<string> P5039 = new List<string>();
            List<string> P5040 = new List<string>();
            List<string> P5041 = new List<string>();
            List<string> P5042 = new List<string>();
            List<string> P5043 = new List<string>();
            List<string> P5044 = new List<string>();
            List<string> P5045 = new List<string>();
            List<string> P5046 = new List<string>();
            List<string> P5047 = new List<string>();
            List<string> P5048 = new List<string>();
            List<string> P5049 = new List<string>();
            List<string> P5050 = new List<string>();
            List<string> P5051 = new List<string>();
            List<string> P5052 = new List<string>();
            if (flag == 1)
            {
                // The mode is read once here and reused in every tool block and in the closing
                // sequence of the output.
                PromptDoubleOptions dummyToolOptions = new PromptDoubleOptions("\nダミー工具の設定は < なし--0 or あり(T00)--1 or あり(T99)--2 >:");
                // GetDouble accepts any number, so values other than 0, 1 or 2 are taken without
                // complaint and simply add no dummy tool later.
                PromptDoubleResult dummyToolResult = ed.GetDouble(dummyToolOptions);
                if (dummyToolResult.Status == PromptStatus.OK)
                {
                    // Echoes the value that was entered so the user can confirm the mode before
                    // choosing files.
                    ed.WriteMessage("\nダミー工具の設定は {0} です", dummyToolResult.Value);
                }
                else
                {
                    // Any status other than OK, such as a cancelled prompt, prints that status and
                    // returns, so no file prompt is shown and the completion messages at the end
                    // of the method are skipped.
                    ed.WriteMessage("\nステータス {0}", dummyToolResult.Status);
                    return;
                }
                // The heading is printed only after a valid mode has been entered.
                ed.WriteMessage("\nサブプログラム変換ＮＣデータ作成プログラム");
                // The source program is chosen first; nothing is read until the output path has
                // also been chosen and confirmed.
                PromptFileNameResult sourceFileResult = ed.GetFileNameForOpen("元ファイル(ｻﾌﾞﾌﾟﾛｸﾞﾗﾑ)を選択");
                if (sourceFileResult.Status == PromptStatus.OK)
                {
                    // Reports OK for the source prompt before the output prompt is shown.
                    ed.WriteMessage("\nステータス {0}", sourceFileResult.Status);
                    // The output path is chosen with an open-file prompt, so the existence test
                    // below, not the prompt, is what asks before an existing file is replaced.
                    PromptFileNameResult outputFileResult = ed.GetFileNameForOpen("変換ファイルを");
                    // The chosen name is printed before its status is checked.
                    ed.WriteMessage("\nﾌｧｲﾙ名： {0}", outputFileResult.StringResult);
                    // The form is handed the path so it can present it in its confirmation dialog.
                    form6.testData111 = outputFileResult.StringResult;

                    // The confirmation is only asked for when the file is already there; a new
                    // file name goes straight on to the conversion.
                    if (System.IO.File.Exists(outputFileResult.StringResult) == true)
                    {
                        // Cancel in the modal dialog ends the command before the source is read,
                        // so the existing file is left as it was; any other result continues.
                        if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(form6) == DialogResult.Cancel)
                        {
                            // The form is released on the cancel path here and on the continue
                            // path just below, once it has been shown.
                            form6.Dispose();
                            ed.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
                            return;
                        }
                        form6.Dispose();
                    }
                    // The conversion runs only when the output prompt itself returned OK;
                    // otherwise the else branch reports the status and returns.
                    if (outputFileResult.Status == PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", outputFileResult.Status);

                        // The whole source is read into memory first because the sorting loop and
                        // the writing loop run as two separate passes.
                        using (StreamReader sr = new StreamReader(sourceFileResult.StringResult))
                        {
                            // Peek returns -1 at the end of the stream, so the loop reads every
                            // line, including a last line that has no line break.
                            while (sr.Peek() >= 0)
                            {
                                sourceLines.Add(sr.ReadLine());
                            }
                            sr.Close();
                        }
                        // For each line the tests run in a fixed order: the SF test, then the
                        // main-program chain, then the header and collection tests for O5001 up to
                        // O5052. Because M99 clears tulush_flag before the collection tests, the
                        // M99 line itself is not stored in any subprogram list; because a header
                        // sets tulush_flag before its own collection test, the header is checked
                        // but has no X and is not stored.
                        foreach (string s in sourceLines)
                        {
                            // A line counts as a spindle/feed line only if both "S" and "F" appear
                            // after its first character, because IndexOf > 0 rejects a match at
                            // position 0. These lines are kept in file order, and the nth one is
                            // used for the nth tool block that is written out. A line without a
                            // "T" word names no tool and is skipped.
                            if (s.IndexOf("S") > 0 && s.IndexOf("F") > 0 && s.IndexOf("T") >= 0)
                            {

                                SF.Add(s);
                            }

                            // A line is added to mainProgramLines once, even when it matches more than one of
                            // these tests.
                            if (s.Contains("M98"))
                            {
                                // The call test has no tulush_flag condition, so a call line
                                // inside a subprogram body also reaches mainProgramLines.
                                mainProgramLines.Add(s);
                            }
                            // The "Z" test uses > 0, so a line that starts with "Z" is not added.
                            // Z lines inside a subprogram body are left to that subprogram.
                            else if (s.IndexOf("Z") > 0 && tulush_flag == 0)
                            {
                                // Z lines that appear while no subprogram is being collected stay
                                // with the main program, where only those that also contain G are
                                // later copied to the output.
                                mainProgramLines.Add(s);
                            }
                            else if (s.Contains("M99"))
                            {
                                // The M99 line goes to mainProgramLines as well, where an exact
                                // "M99" later closes the current section in the writing pass.
                                mainProgramLines.Add(s);
                                // Clearing tulush_flag ends the collection of the current
                                // subprogram, so lines after its M99 are treated as main-program
                                // lines again.
                                tulush_flag = 0;
                            }
                            // A subprogram header is matched only when the whole line is exactly
                            // "O50nn". A header with a comment or trailing spaces is not
                            // recognised, and its lines are not collected.
                            if ("O5001" == s)
                            {
                                // Setting the number here, before the collection test just below,
                                // is what makes the following lines count as part of O5001.
                                tulush_flag = 1;
                            }
                            // Once a header is seen, collection continues until the subprogram's
                            // M99. Only lines that contain "X" are kept, so Z-only moves and codes
                            // inside a subprogram are dropped.
                            if (tulush_flag == 1)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5001.Add(s);
                                }
                            }
                            // The same header and collection pair repeats for every number up to
                            // O5052. A new header replaces the previous number, so a subprogram
                            // without its own M99 ends where the next header starts.
                            if ("O5002" == s)
                            {
                                // From here on X lines go to P5002 instead of any earlier list.
                                tulush_flag = 2;
                            }
                            if (tulush_flag == 2)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5002.Add(s);
                                }
                            }
                            // Each header only compares for exact equality, so the order of the
                            // headers in the file does not matter; each number simply switches
                            // collection to its own list.
                            if ("O5003" == s)
                            {
                                tulush_flag = 3;
                            }
                            // Only one number can be active at a time, so at most one list grows
                            // on any line.
                            if (tulush_flag == 3)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5003.Add(s);
                                }
                            }
                            if ("O5004" == s)
                            {
                                tulush_flag = 4;
                            }
                            if (tulush_flag == 4)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5004.Add(s);
                                }
                            }
                            if ("O5005" == s)
                            {
                                tulush_flag = 5;
                            }
                            if (tulush_flag == 5)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5005.Add(s);
                                }
                            }
                            if ("O5006" == s)
                            {
                                tulush_flag = 6;
                            }
                            if (tulush_flag == 6)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5006.Add(s);
                                }
                            }
                            if ("O5007" == s)
                            {
                                tulush_flag = 7;
                            }
                            if (tulush_flag == 7)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5007.Add(s);
                                }
                            }
                            if ("O5008" == s)
                            {
                                tulush_flag = 8;
                            }
                            if (tulush_flag == 8)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5008.Add(s);
                                }
                            }
                            if ("O5009" == s)
                            {
                                tulush_flag = 9;
                            }
                            if (tulush_flag == 9)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5009.Add(s);
                                }
                            }
                            // Two-digit numbers follow the same pattern: "O5010" sets tulush_flag
                            // to 10 and fills P5010.
                            if ("O5010" == s)
                            {
                                tulush_flag = 10;
                            }
                            if (tulush_flag == 10)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5010.Add(s);
                                }
                            }
                            if ("O5011" == s)
                            {
                                tulush_flag = 11;
                            }
                            if (tulush_flag == 11)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5011.Add(s);
                                }
                            }
                            if ("O5012" == s)
                            {
                                tulush_flag = 12;
                            }
                            if (tulush_flag == 12)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5012.Add(s);
                                }
                            }
                            if ("O5013" == s)
                            {
                                tulush_flag = 13;
                            }
                            if (tulush_flag == 13)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5013.Add(s);
                                }
                            }
                            if ("O5014" == s)
                            {
                                tulush_flag = 14;
                            }
                            if (tulush_flag == 14)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5014.Add(s);
                                }
                            }
                            if ("O5015" == s)
                            {
                                tulush_flag = 15;
                            }
                            if (tulush_flag == 15)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5015.Add(s);
                                }
                            }
                            if ("O5016" == s)
                            {
                                tulush_flag = 16;
                            }
                            if (tulush_flag == 16)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5016.Add(s);
                                }
                            }
                            if ("O5017" == s)
                            {
                                tulush_flag = 17;
                            }
                            if (tulush_flag == 17)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5017.Add(s);
                                }
                            }
                            if ("O5018" == s)
                            {
                                tulush_flag = 18;
                            }
                            if (tulush_flag == 18)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5018.Add(s);
                                }
                            }
                            if ("O5019" == s)
                            {
                                tulush_flag = 19;
                            }
                            if (tulush_flag == 19)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5019.Add(s);
                                }
                            }
                            // A subprogram that appears twice under the same header adds both
                            // bodies to the same list, one after the other.
                            if ("O5020" == s)
                            {
                                tulush_flag = 20;
                            }
                            if (tulush_flag == 20)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5020.Add(s);
                                }
                            }
                            if ("O5021" == s)
                            {
                                tulush_flag = 21;
                            }
                            if (tulush_flag == 21)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5021.Add(s);
                                }
                            }
                            if ("O5022" == s)
                            {
                                tulush_flag = 22;
                            }
                            if (tulush_flag == 22)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5022.Add(s);
                                }
                            }
                            if ("O5023" == s)
                            {
                                tulush_flag = 23;
                            }
                            if (tulush_flag == 23)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5023.Add(s);
                                }
                            }
                            if ("O5024" == s)
                            {
                                tulush_flag = 24;
                            }
                            if (tulush_flag == 24)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5024.Add(s);
                                }
                            }
                            if ("O5025" == s)
                            {
                                tulush_flag = 25;
                            }
                            if (tulush_flag == 25)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5025.Add(s);
                                }
                            }
                            if ("O5026" == s)
                            {
                                tulush_flag = 26;
                            }
                            if (tulush_flag == 26)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5026.Add(s);
                                }
                            }
                            if ("O5027" == s)
                            {
                                tulush_flag = 27;
                            }
                            if (tulush_flag == 27)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5027.Add(s);
                                }
                            }
                            if ("O5028" == s)
                            {
                                tulush_flag = 28;
                            }
                            if (tulush_flag == 28)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5028.Add(s);
                                }
                            }
                            if ("O5029" == s)
                            {
                                tulush_flag = 29;
                            }
                            if (tulush_flag == 29)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5029.Add(s);
                                }
                            }
                            if ("O5030" == s)
                            {
                                tulush_flag = 30;
                            }
                            if (tulush_flag == 30)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5030.Add(s);
                                }
                            }

                            // The pattern continues unchanged past the thirtieth number.
                            if ("O5031" == s)
                            {
                                tulush_flag = 31;
                            }
                            if (tulush_flag == 31)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5031.Add(s);
                                }
                            }
                            if ("O5032" == s)
                            {
                                tulush_flag = 32;
                            }
                            if (tulush_flag == 32)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5032.Add(s);
                                }
                            }
                            if ("O5033" == s)
                            {
                                tulush_flag = 33;
                            }
                            if (tulush_flag == 33)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5033.Add(s);
                                }
                            }
                            if ("O5034" == s)
                            {
                                tulush_flag = 34;
                            }
                            if (tulush_flag == 34)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5034.Add(s);
                                }
                            }
                            if ("O5035" == s)
                            {
                                tulush_flag = 35;
                            }
                            if (tulush_flag == 35)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5035.Add(s);
                                }
                            }
                            if ("O5036" == s)
                            {
                                tulush_flag = 36;
                            }
                            if (tulush_flag == 36)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5036.Add(s);
                                }
                            }
                            if ("O5037" == s)
                            {
                                tulush_flag = 37;
                            }
                            if (tulush_flag == 37)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5037.Add(s);
                                }
                            }
                            if ("O5038" == s)
                            {
                                tulush_flag = 38;
                            }
                            if (tulush_flag == 38)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5038.Add(s);
                                }
                            }
                            if ("O5039" == s)
                            {
                                tulush_flag = 39;
                            }
                            if (tulush_flag == 39)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5039.Add(s);
                                }
                            }
                            if ("O5040" == s)
                            {
                                tulush_flag = 40;
                            }
                            if (tulush_flag == 40)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5040.Add(s);
                                }
                            }
                            if ("O5041" == s)
                            {
                                tulush_flag = 41;
                            }
                            if (tulush_flag == 41)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5041.Add(s);
                                }
                            }
                            if ("O5042" == s)
                            {
                                tulush_flag = 42;
                            }
                            if (tulush_flag == 42)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5042.Add(s);
                                }
                            }
                            if ("O5043" == s)
                            {
                                tulush_flag = 43;
                            }
                            if (tulush_flag == 43)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5043.Add(s);
                                }
                            }
                            if ("O5044" == s)
                            {
                                tulush_flag = 44;
                            }
                            if (tulush_flag == 44)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5044.Add(s);
                                }
                            }
                            if ("O5045" == s)
                            {
                                tulush_flag = 45;
                            }
                            if (tulush_flag == 45)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5045.Add(s);
                                }
                            }
                            if ("O5046" == s)
                            {
                                tulush_flag = 46;
                            }
                            if (tulush_flag == 46)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5046.Add(s);
                                }
                            }
                            if ("O5047" == s)
                            {
                                tulush_flag = 47;
                            }
                            if (tulush_flag == 47)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5047.Add(s);
                                }
                            }
                            if ("O5048" == s)
                            {
                                tulush_flag = 48;
                            }
                            if (tulush_flag == 48)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5048.Add(s);
                                }
                            }
                            if ("O5049" == s)
                            {
                                tulush_flag = 49;
                            }
                            if (tulush_flag == 49)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5049.Add(s);
                                }
                            }
                            if ("O5050" == s)
                            {
                                tulush_flag = 50;
                            }
                            if (tulush_flag == 50)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5050.Add(s);
                                }
                            }
                            if ("O5051" == s)
                            {
                                tulush_flag = 51;
                            }
                            if (tulush_flag == 51)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5051.Add(s);
                                }
                            }
                            // O5052 is the highest number recognised. A header outside O5001 to
                            // O5052 leaves tulush_flag unchanged, so its lines are handled as part
                            // of whatever state was current before it.
                            if ("O5052" == s)
                            {
                                tulush_flag = 52;
                            }
                            if (tulush_flag == 52)
                            {
                                if (s.IndexOf("X") >= 0)
                                {
                                    P5052.Add(s);
                                }
                            }
                        }
                        // tulush_flag switches to its writing-pass meaning here; leaving the last
                        // subprogram number in it would make the first G line look like part of an
                        // open section and skip its tool block.
                        tulush_flag = 0;
                        // Opening a StreamWriter on a path creates the file or replaces its
                        // contents, which is why the existence check and dialog above come first.
                        using (StreamWriter sw = new StreamWriter(outputFileResult.StringResult))
                        {
                            // The section count starts from zero for the writing pass so the first
                            // section takes the first SF line.
                            sectionNumber = 0;
                            // The program opens with a single "%" line, matched by the "%" written
                            // after M30 at the end.
                            sw.WriteLine("%");
                            // Only mainProgramLines drive the output; lines from sourceLines that
                            // went into no list never appear in the output file.
                            foreach (string s in mainProgramLines)
                            {
                                // Any line containing "G" starts or continues a section.
                                if (s.IndexOf("G") >= 0)
                                {
                                    // Reset here so the inner walk over SF counts from 1 again for
                                    // this G line.
                                    toolLineNumber = 0;
                                    // A G line only opens a new section, and so only gets a tool
                                    // block, when no section is open; further G lines in an open
                                    // section are copied with no tool block.
                                    if (tulush_flag == 0)
                                    {
                                        // sectionNumber counts the G lines that start a new section.
                                        // The inner loop walks SF until its own counter equals
                                        // sectionNumber, so the third section takes the third SF line.
                                        // If SF has fewer lines than there are sections, the later
                                        // sections get no tool block at all.
                                        sectionNumber += 1;
                                        // The walk over SF always runs to the end of the list, but
                                        // at most one entry matches sectionNumber, so at most one
                                        // tool block is written per section.
                                        foreach (string s1 in SF)
                                        {
                                            toolLineNumber += 1;
                                            if (sectionNumber == toolLineNumber)
                                            {
                                                // The first block starts with the return to the Z
                                                // reference and G49, without the G80 G40 M05 and M09
                                                // lines that later blocks write first.
                                                if (toolBlockWritten == 0)
                                                {
                                                    // G91 G28 Z0 followed by G49 is written at the start
                                                    // of every tool block and again in the closing
                                                    // sequence.
                                                    sw.WriteLine("G91 G28 Z0");
                                                    sw.WriteLine("G49");
                                                    // dummyToolResult.Value is a double entered by the user.
                                                    // Only exactly 1 or 2 add a dummy tool; 0 and any
                                                    // other value add none.
                                                    if (dummyToolResult.Value == 1)
                                                    {
                                                        sw.WriteLine("T00");
                                                        sw.WriteLine("M06");
                                                    }
                                                    if (dummyToolResult.Value == 2)
                                                    {
                                                        sw.WriteLine("T99");
                                                    }
                                                    // Once set, every later section uses the longer
                                                    // sequence in the else branch.
                                                    toolBlockWritten = 1;
                                                }
                                                else
                                                {
                                                    // Later blocks begin with G80 G40 M05 and M09 before
                                                    // the return, then the same dummy-tool choice.
                                                    sw.WriteLine("G80 G40 M05");
                                                    sw.WriteLine("M09");
                                                    sw.WriteLine("G91 G28 Z0");
                                                    sw.WriteLine("G49");
                                                    // For mode 1, "T00" and "M06" come after G49 and
                                                    // before the real tool word.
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
                                                // The tool word is the "T" and the next two
                                                // characters. For "S1200 F300 T05" this gives "T05".
                                                // At the end of the line it takes what is left, so
                                                // "S1200 F300 T5" gives "T5".
                                                sw.WriteLine(s1.Substring(s1.IndexOf("T"), Math.Min(3, s1.Length - s1.IndexOf("T"))));
                                                // The tool change follows directly after the tool
                                                // word taken from the SF line.
                                                sw.WriteLine("M06");
                                                // Everything from the first "S" to the end of the SF
                                                // line is appended. For "N10 T05 S1200 F300" the
                                                // output is "G90 G00 G54 X0Y0 S1200 F300"; if the T
                                                // word comes after S it is carried along too.
                                                sw.WriteLine("G90 G00 G54 X0Y0 " + s1.Substring(s1.IndexOf("S")));
                                                // M03 is written after the positioning line that
                                                // carries the S word.
                                                sw.WriteLine("M03");
                                                // The length offset number is the two characters
                                                // after "T", so "T05" becomes "H05". This relies on
                                                // the same tool number that the line above uses.
                                                sw.WriteLine("G43 Z100. H" + s1.Substring(s1.IndexOf("T") + 1, Math.Min(2, s1.Length - s1.IndexOf("T") - 1)));
                                                // M08 and G90 close the tool block, so the section's
                                                // own G line follows in absolute mode.
                                                sw.WriteLine("M08");
                                                sw.WriteLine("G90");

                                            }
                                        }
                                    }
                                    // The G line itself is written after any tool block, whether
                                    // or not it opened a new section.
                                    sw.WriteLine(s);
                                    // Marking the section open means later G lines add no tool
                                    // block until an exact "M99" closes it again.
                                    tulush_flag = 1;
                                }
                                // This test runs on the same line just written above as well, so a
                                // G line that also names P50nn is copied first and then followed
                                // by the subprogram's lines.
                                if (tulush_flag == 1)
                                {
                                    // Only lines containing M are checked for P numbers; a line
                                    // without G and without M, such as a plain Z move, writes
                                    // nothing at all.
                                    if (s.IndexOf("M") >= 0)
                                    {

                                        // The number is matched anywhere in the line. An M line
                                        // without G is not itself written, so in the output the
                                        // stored lines take the place of the call.
                                        if (s.IndexOf("P5001") >= 0)
                                        {
                                            foreach (string s1 in P5001)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        // The tests are independent, so a line that names two
                                        // numbers is followed by both lists, in number order
                                        // rather than in the order they appear on the line.
                                        if (s.IndexOf("P5002") >= 0)
                                        {
                                            foreach (string s1 in P5002)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5003") >= 0)
                                        {
                                            foreach (string s1 in P5003)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5004") >= 0)
                                        {
                                            foreach (string s1 in P5004)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5005") >= 0)
                                        {
                                            foreach (string s1 in P5005)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5006") >= 0)
                                        {
                                            foreach (string s1 in P5006)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5007") >= 0)
                                        {
                                            foreach (string s1 in P5007)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5008") >= 0)
                                        {
                                            foreach (string s1 in P5008)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5009") >= 0)
                                        {
                                            foreach (string s1 in P5009)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        // The stored lines are written verbatim, exactly as they
                                        // appeared in the source, with no renumbering or change to
                                        // coordinates.
                                        if (s.IndexOf("P5010") >= 0)
                                        {
                                            foreach (string s1 in P5010)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5011") >= 0)
                                        {
                                            foreach (string s1 in P5011)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5012") >= 0)
                                        {
                                            foreach (string s1 in P5012)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5013") >= 0)
                                        {
                                            foreach (string s1 in P5013)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5014") >= 0)
                                        {
                                            foreach (string s1 in P5014)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }

                                        // A P number whose list stayed empty, for example because
                                        // its header was never found, writes nothing for that
                                        // call.
                                        if (s.IndexOf("P5015") >= 0)
                                        {
                                            foreach (string s1 in P5015)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5016") >= 0)
                                        {
                                            foreach (string s1 in P5016)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5017") >= 0)
                                        {
                                            foreach (string s1 in P5017)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5018") >= 0)
                                        {
                                            foreach (string s1 in P5018)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5019") >= 0)
                                        {
                                            foreach (string s1 in P5019)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5020") >= 0)
                                        {
                                            foreach (string s1 in P5020)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5021") >= 0)
                                        {
                                            foreach (string s1 in P5021)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5022") >= 0)
                                        {
                                            foreach (string s1 in P5022)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5023") >= 0)
                                        {
                                            foreach (string s1 in P5023)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5024") >= 0)
                                        {
                                            foreach (string s1 in P5024)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5025") >= 0)
                                        {
                                            foreach (string s1 in P5025)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5026") >= 0)
                                        {
                                            foreach (string s1 in P5026)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5027") >= 0)
                                        {
                                            foreach (string s1 in P5027)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5028") >= 0)
                                        {
                                            foreach (string s1 in P5028)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5029") >= 0)
                                        {
                                            foreach (string s1 in P5029)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5030") >= 0)
                                        {
                                            foreach (string s1 in P5030)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }

                                        // Expansion works the same for every number; only the list
                                        // written changes.
                                        if (s.IndexOf("P5031") >= 0)
                                        {
                                            foreach (string s1 in P5031)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5032") >= 0)
                                        {
                                            foreach (string s1 in P5032)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5033") >= 0)
                                        {
                                            foreach (string s1 in P5033)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5034") >= 0)
                                        {
                                            foreach (string s1 in P5034)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5035") >= 0)
                                        {
                                            foreach (string s1 in P5035)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5036") >= 0)
                                        {
                                            foreach (string s1 in P5036)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5037") >= 0)
                                        {
                                            foreach (string s1 in P5037)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5038") >= 0)
                                        {
                                            foreach (string s1 in P5038)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5039") >= 0)
                                        {
                                            foreach (string s1 in P5039)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5040") >= 0)
                                        {
                                            foreach (string s1 in P5040)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }

                                        // A call may be expanded any number of times, since the
                                        // lists are only read here and never cleared.
                                        if (s.IndexOf("P5041") >= 0)
                                        {
                                            foreach (string s1 in P5041)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5042") >= 0)
                                        {
                                            foreach (string s1 in P5042)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5043") >= 0)
                                        {
                                            foreach (string s1 in P5043)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5044") >= 0)
                                        {
                                            foreach (string s1 in P5044)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5045") >= 0)
                                        {
                                            foreach (string s1 in P5045)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5046") >= 0)
                                        {
                                            foreach (string s1 in P5046)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5047") >= 0)
                                        {
                                            foreach (string s1 in P5047)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5048") >= 0)
                                        {
                                            foreach (string s1 in P5048)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5049") >= 0)
                                        {
                                            foreach (string s1 in P5049)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5050") >= 0)
                                        {
                                            foreach (string s1 in P5050)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        if (s.IndexOf("P5051") >= 0)
                                        {
                                            foreach (string s1 in P5051)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }
                                        // O5052 is the last list that a call can expand.
                                        if (s.IndexOf("P5052") >= 0)
                                        {
                                            foreach (string s1 in P5052)
                                            {
                                                sw.WriteLine(s1);
                                            }
                                        }

                                        // Only an exact "M99" line closes the section; a line such
                                        // as "M99 P10" leaves it open, so the next G line gets no
                                        // new tool block.
                                        if (s == "M99")
                                        {
                                            // With the section closed, the next G line counts as a
                                            // new section and takes the next SF line for its tool
                                            // block.
                                            tulush_flag = 0;

                                        }

                                    }
                                }

                            }
                            // The closing sequence is always written after the last mainProgramLines line, even
                            // when no section was opened, so an empty source still gives a
                            // complete program frame.
                            sw.WriteLine("G80 X0Y0");
                            // The closing sequence repeats the stop and return lines of a later
                            // tool block, so the program ends with the spindle stopped and Z
                            // returned.
                            sw.WriteLine("G80 G40 M05");
                            sw.WriteLine("M09");
                            sw.WriteLine("G91 G28 Z0");
                            sw.WriteLine("G49");
                            // The dummy-tool mode chosen at the start is applied once more at the
                            // end; for both modes 1 and 2 the dummy tool word is followed by M06
                            // here.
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

                            // M30 ends the program and the final "%" closes the frame opened by
                            // the first line.
                            sw.WriteLine("M30");
                            sw.WriteLine("%");
                            // Leaving the using block also disposes the writer, so the file is
                            // complete once the block is left.
                            sw.Close();
                        }
                    }
                    else
                    {
                        // A non-OK output prompt reports its status and returns before any file is
                        // read or written.
                        ed.WriteMessage("\nステータス {0}", outputFileResult.Status);
                        return;
                    }

                }
                else
                {
                    // A non-OK source prompt ends the command before the output file is chosen.
                    ed.WriteMessage("\nステータス {0}", sourceFileResult.Status);
                    return;
                }
            }
            else
            {
                // When flag is 0 only this message box is shown; control then falls through to the
                // closing editor messages below.
                MessageBox.Show("体験期限が過ぎました", "体験版");
            }

            // The closing messages are reached after a finished conversion or after the message
            // box, but not after any of the early returns.
            ed.WriteMessage("\n　");
            ed.WriteMessage("\n　");
            ed.WriteMessage("\nNC-ANA2");
            ed.WriteMessage("\n終了します");


        }
    }
}
