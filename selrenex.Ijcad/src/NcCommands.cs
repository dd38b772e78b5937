/*
 * Adds two editor commands: one asks for a file and passes its path to a modal editor dialog,
 * allowed only in a fixed pair of calendar months, and one shows a version box. Native entry
 * points for invoking functions and running or posting commands are declared alongside.
 */
using System;
using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.Geometry;
using Itjp.Ijcad.EditorInput;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using Application = Itjp.Ijcad.ApplicationServices.Application;

namespace selrenex
{
    public partial class NcCommands : Form1
    {

        [DllImport("gccore.dll", EntryPoint = "gcedInvoke", CharSet = CharSet.Unicode)]
        public extern static int acedInvoke(IntPtr request, ref IntPtr answer);

        [DllImport("gccore.dll", EntryPoint = "gcedCmdS", CharSet = CharSet.Unicode)]
        public extern static int acedCmd(IntPtr request);

        [DllImport("gccore.dll", EntryPoint = "?gcedPostCommand@@YA_NPB_W@Z", CharSet = CharSet.Unicode)]
        public extern static bool acedPostCommand32(string cmd);

        [DllImport("gccore.dll", EntryPoint = "?gcedPostCommand@@YA_NPEB_W@Z", CharSet = CharSet.Unicode)]
        public extern static bool acedPostCommand64(string cmd);

        public static bool is64bits
        {
            get
            {
                // True only when "64" occurs in the PLATFORM value at an index above zero, so a
                // match at the very start gives false.
                return Itjp.Ijcad.ApplicationServices.Core.Application.GetSystemVariable("PLATFORM").ToString().IndexOf("64") > 0;
            }
        }

	    [Itjp.Ijcad.Runtime.CommandMethodAttribute("NC-EDIT")]
        public void EditNcFile()
		{
			// Created before the period check so both branches can dispose it at the end.
			Form7 editorDialog = new Form7();
			
			Document doc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Database db = doc.Database;
			Editor ed = doc.Editor;
			DateTime now = DateTime.Now;
			int year = now.Year;
			int month = now.Month;
			// Stays 0 unless the current year and month equal one of the two pairs checked below,
			// and only 1 opens the editor path.
			int koshin = 0;
if (year == 2025 & month == 1 & koshin == 0){ koshin = 1; } // 1:set expired date 
if (year == 2025 & month == 2 & koshin == 0){ koshin = 1; } // 1:set expired date 
	
if(koshin == 1){
			ed.WriteMessage("\nエディタプログラム");
			PromptFileNameResult pr = ed.GetFileNameForOpen("ファイルを選択");
			// Only on OK is the path printed and handed to the dialog's testData1 before the
			// dialog is shown modally; otherwise the status is printed and no dialog appears.
			if (pr.Status == PromptStatus.OK)
			{
				//テキスト表示
   				ed.WriteMessage("\n結果は {0} です", pr.StringResult);
   				//ダイアログに受け渡すデータ
   				editorDialog.testData1 = pr.StringResult;

				//別ダイアログ表示
        		DialogResult result = Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(editorDialog);
        		if (result == DialogResult.OK)
        		{
        		}
        		//ダイアログ削除
        		editorDialog.Close();
			}
			else
			{
   				ed.WriteMessage("\nステータス {0}", pr.Status);
			}
} else {
	MessageBox.Show("体験期限が過ぎました", "体験版");
}
			// Runs in both branches, so the dialog is released even when the period check fails.
			editorDialog.Dispose();
		}

	    [Itjp.Ijcad.Runtime.CommandMethodAttribute("NC-VER")]
        public void ShowVersion()
        {
            // Fixed text, so the shown version changes only when this string is edited.
            MessageBox.Show("Sample Works製\u3000IJCAD版CAMｿﾌﾄ  Version24a.0   '25.1.1", "Version");

		}

	}

}
