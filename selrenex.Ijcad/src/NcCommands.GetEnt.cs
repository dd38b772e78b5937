/*
 * Prompts the user in the active drawing's editor to pick one entity when a classGetEnt is built,
 * and exposes that prompt result through GetEnt.
 */
using Itjp.Ijcad.ApplicationServices.Core;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.EditorInput;
using Itjp.Ijcad.Geometry;
using Itjp.Ijcad.Runtime;

namespace selrenex

{
    public partial class NcCommands : Form1
    {
        //クラスをここから始める
        public NcCommands()
        {
        }


        //ここから  R.クラス
        class classGetEnt
        {
            PromptEntityResult entityResult;
            // エディタの設定
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;

            public classGetEnt(string message)
            {
                // The result is stored before its status is checked.
                entityResult = editor.GetEntity("\n" + message);
                if (entityResult.Status != PromptStatus.OK)
                {
                    editor.WriteMessage("\n終了します");
                    // On cancel or any other non-OK status, the stored result is kept, so callers
                    // must check GetEnt.Status before using it.
                    return;
                }
            }
            //プロパティの定義
            public PromptEntityResult GetEnt
            {
                get { return this.entityResult; }
            }
        }
    }
}
