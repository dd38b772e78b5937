/*
 * Wraps one entity pick: the constructor prompts at once and keeps the result for GetEnt.
 */
using GrxCAD.ApplicationServices;
using GrxCAD.EditorInput;

namespace selrenex
{
    public partial class CuttingPathPlugin : Form1
    {
        // エンティティを選択するクラス (NcCommands.classGetEnt on GrxCAD)
        class classGetEnt
        {
            PromptEntityResult entityResult;
            // エディタの設定
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;

            public classGetEnt(string message)
            {
                entityResult = editor.GetEntity("\n" + message);
                // Any status other than OK only prints a message; the result is kept anyway, so
                // callers must check its Status.
                if (entityResult.Status != PromptStatus.OK)
                {
                    editor.WriteMessage("\n終了します");
                }
            }

            public PromptEntityResult GetEnt
            {
                get { return this.entityResult; }
            }
        }
    }
}
