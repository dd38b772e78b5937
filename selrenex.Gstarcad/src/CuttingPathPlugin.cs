/*
 * Registers two CAD commands with the host and declares native entry points into its libraries.
 * NC-EDIT compares the current year and month with a fixed trial window. Inside the window it asks
 * for a file to open, hands the chosen path to Form7 and shows that form modally. Outside the
 * window it shows an expiry message instead. NC-VER shows a fixed version message box.
 */
using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GrxCAD.EditorInput;
using GrxCAD.Geometry;
using GrxCAD.Runtime;
using System;
using System.Runtime.InteropServices;




namespace selrenex
{
public partial class CuttingPathPlugin : Form1

{
		/// <summary>
		/// Passes request and answer as raw pointers; answer is written back by reference.
		/// </summary>
		[DllImport("gced.dll", EntryPoint = "gcedInvoke", CharSet = CharSet.Unicode)]
		public static extern int acedInvoke(IntPtr request, ref IntPtr answer);
        [DllImport("gcap.dll", EntryPoint = "gcedCmd", CharSet = CharSet.Unicode)]
        public static extern int acedCmd(IntPtr request);
		/// <summary>
		/// This binding and the next use the two mangled export names of gcedPostCommand, 32-bit
		/// and 64-bit, so a caller must pick the one matching the process.
		/// </summary>
		[DllImport("gced.dll", EntryPoint = "?gcedPostCommand@@YAHPB_W@Z", CharSet = CharSet.Unicode)]
		public static extern bool acedPostCommand32(string cmd);
		[DllImport("gced.dll", EntryPoint = "?gcedPostCommand@@YAHPEB_W@Z", CharSet = CharSet.Unicode)]
		public static extern bool acedPostCommand64(string cmd);
	



		//【エディタプログラム】
		[CommandMethod("NC-EDIT")]
        public void EditNcFile()
        {
            // The form is created before the trial check so that the Dispose call at the end
            // covers both branches.
            Form7 editorDialog = new Form7();

            Document document = Application.DocumentManager.MdiActiveDocument;
            Database database = document.Database;
            Editor editor = document.Editor;

			DateTime currentDateTime = DateTime.Now;

			int year = currentDateTime.Year; // 年
			int month = currentDateTime.Month; // 月

			// tf becomes 1 only when the current year and month match one of the two checks below.
			int tf = 0;

			if (year == 2025 && month == 1 && tf == 0)
			{
				tf = 1;
			}

			if (year == 2025 && month == 2 && tf == 0)
			{
				tf = 1;
			}

			if (tf == 1) //<-----------------体験版
			{

				editor.WriteMessage("\nエディタプログラム");


				PromptFileNameResult pr = editor.GetFileNameForOpen("ファイルを選択");
                if (pr.Status == PromptStatus.OK)
                {
                    editor.WriteMessage("\n結果は {0} です", pr.StringResult);
                    // Form7 gets the chosen path before it is shown.
                    editorDialog.testData1 = pr.StringResult;
                    
					// The call blocks until the user closes the form.
					Application.ShowModalDialog(editorDialog);
					editorDialog.Close();
                }
                else
                {
                    editor.WriteMessage("\nステータス {0}", pr.Status);
                }

			}
			else
			{
				// Reached whenever tf is still 0.
				System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
			}
			editorDialog.Dispose();

		}

		//【バージョン】
		[CommandMethod("NC-VER")]
        public void ShowVersion()
        {
            
			// The text is fixed here and is not read from the assembly.
			System.Windows.Forms.MessageBox.Show("Sample Works製　IJCAD版CAMｿﾌﾄ  Version5.23   '25.1.1", "Version");

		}




	}
}
