/*
 * Registers the NC-POK3 command, which turns lightweight polylines picked in the active drawing
 * into an NC program that cuts along an open shape at stepped depths. It first prompts for an
 * origin, feed, spindle speed, heights, depth step, coordinate setting point, offset spacing and
 * tool compensation, writes those settings to a side .txt file, and opens the program file. For
 * each reference polyline it labels the first vertex, asks for a direction and a start point,
 * samples the polyline with MEASURE points to find how far the start pick lies from it, and can
 * lay repeated OFFSET copies toward that pick. Each polyline then picked for machining is
 * flattened into nine-string records per segment in ba06, and the depth loop replays those records
 * as G01, G02 and G03 moves once per depth. The stages share state only through locals of this one
 * method, so the order of prompts and the record layout must stay in step with the reader.
 */
using System;
using System.Windows.Forms;

using Itjp.Ijcad.ApplicationServices;
using Itjp.Ijcad.Geometry;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.DatabaseServices.Filters;
using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.EditorInput;
using Itjp.Ijcad.Colors;
using Itjp.Ijcad.ApplicationServices.Core;
using Path = System.IO.Path;

using System.Collections.Generic;

namespace selrenex
{
  public partial class NcCommands : Form1
  {

        /// <summary>
        /// NC-POK3 is the command name; the whole command runs in this one method, and most prompts
        /// end it with a return when their status is not OK, so later steps can rely on the earlier
        /// values having been entered.
        /// </summary>
        [CommandMethod("NC-POK3")]
        public void GenerateSelectedOpenPocket()
    {

      // The values typed at the prompts are stored as strings in f5's testData fields and parsed
      // back only after the modal dialog closes with OK, so the numbers used later are whatever
      // those fields hold at that moment.
      Form5 f5 = new Form5();
      // overwriteDialog is shown only when the chosen NC file already exists; a Cancel result from
      // it ends the command before any file is opened for writing.
      Form6 overwriteDialog = new Form6();

      double startX = 0, startY = 0, nearestDistance = 0;
      // These pairs are reused: in the machining record loop longx2/longy2 carries the vertex
      // after the current one into the next iteration and longx3/longy3 holds vertex 0 so the last
      // record can close back to it; in the pass loop longx2/longy2 serves as a swap buffer.
      double longx1 = 0, longy1 = 0, longx2 = 0, longy2 = 0, longx3 = 0, longy3 = 0;
      double ar1 = 0, ar2 = 0;
      double distance = 0;
      double xx1 = 0, xx2 = 0;
      double zz1 = 0, offsetDistance;
      double depth1 = 0;
      // These hold the nine fields of the record currently being read back in the pass loop; all
      // nine are overwritten before a record is emitted, so values left from the previous record
      // never reach the output.
      double toX = 0, toY = 0, fromX = 0, fromY = 0;
      double cenX = 0, cenY = 0, angleS = 0, radiusS = 0, endAngleS = 0;

      // data1 is the position 0 to 8 inside the current record while reading; it is not reset
      // between passes, but each list holds a multiple of nine strings, so it is back at 0
      // whenever a pass ends.
      int data1 = 0;
      // data2 counts vertices already turned into records, so only vertex 0 of a polyline takes
      // the first-record path that also stores longx3/longy3.
      int data2 = 0;
      // data4 becomes 1 once the program header is written, so the header appears once per run
      // even when several reference polylines are processed.
      int data4 = 0;
      int passState = 0;
      // vertexFlag lets only the first vertex of the reference polyline be captured into longx1,
      // longy1 and zz1, which position the A label.
      int vertexFlag = 0;
      // direction is the machining direction: 1 reads records forward from the A point, 2 reads the
      // reversed list from the opposite end.
      int direction = 0;
      // depthFlag allows the end-height clamp in the pass loop to happen at most once per
      // machining polyline; it is reset before each one.
      int depthFlag = 0;

      Document myDocument = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      // docDataBase and dataBaseOfMe are both taken from the active document's Database, so
      // transactions started from either work on the same drawing.
      Database docDataBase = myDocument.Database;
      Database dataBaseOfMe = myDocument.Database;
      Editor docCommandLineEditor = myDocument.Editor;

            //試用限定
      List<string> ba05 = new List<string>();
      List<string> ba06 = new List<string>();
      // The command body runs only when ta05 is set to 1, which happens only when the current year
      // and month match one of the two pairs checked below; both checks set the same flag, so
      // either match is enough.
      DateTime nowDate = DateTime.Now;
      int year1 = nowDate.Year;
      int month1 = nowDate.Month;
      int ta05 = 0;
      if (year1 == 2025)
      {
        if (month1 == 1 && ta05 == 0)
        {
          ta05 = 1;
        }
      }
      if (year1 == 2025)
      {
        if (month1 == 2 && ta05 == 0)
        {
          ta05 = 1;
        }
      }

    // When ta05 stays 0 nothing is prompted and only the message box in the else branch is shown.
    if (ta05 == 1)
        {

      Point3d ptFirst;

        // The origin prompt runs in its own transaction, committed only when a point is picked; on
        // any other status the command returns before any file is touched.
        using (Transaction myOwnTransactionObject
                        = myDocument.TransactionManager.StartTransaction())
        {
          docCommandLineEditor.WriteMessage("\n開形状の選択堀込加工プログラム");

          PromptPointOptions promptPointOptions1 = new PromptPointOptions("\n原点ポイント: ");
          PromptPointResult pPtRes;
          pPtRes = docCommandLineEditor.GetPoint(promptPointOptions1);

          if (pPtRes.Status == PromptStatus.OK)
          {
                      docCommandLineEditor.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                                          pPtRes.Value.X, pPtRes.Value.Y, pPtRes.Value.Z);

            // The first tokens set OSNAP to none so later point answers passed through acedCmd are
            // not snapped; the rest place the text O at the origin pick with height 5 and rotation
            // 0 as a visible marker.
            using (ResultBuffer commandBuffer = new ResultBuffer())
            {
              commandBuffer.Add(new TypedValue((int)LispDataType.Text, "osnap"));
              commandBuffer.Add(new TypedValue((int)LispDataType.Text, "none"));
              commandBuffer.Add(new TypedValue((int)LispDataType.Text, "text"));

              commandBuffer.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(pPtRes.Value.X, pPtRes.Value.Y)));
              commandBuffer.Add(new TypedValue((int)LispDataType.Double, 5));
              commandBuffer.Add(new TypedValue((int)LispDataType.Double, 0));
              commandBuffer.Add(new TypedValue((int)LispDataType.Text, "O"));

              acedCmd(commandBuffer.ResbufObject);
            }
                        // ptFirst is the program origin: each X/Y target written to the NC file is
                        // a drawing coordinate minus ptFirst, and the coordinate setting point is
                        // stored relative to it too.
                        ptFirst = pPtRes.Value;

            myOwnTransactionObject.Commit();

          }
          else
          {
            docCommandLineEditor.WriteMessage("\nステータス {0}", pPtRes.Status);
            return;
          }

        }

            PromptSelectionResult myCurrentSelectionSetResult234 = docCommandLineEditor.SelectImplied();

            // The NC program is written to exactly this path, while the settings summary goes to
            // the same path with .txt appended.
            PromptFileNameResult promptFileNameResult = docCommandLineEditor.GetFileNameForOpen("NCデータ作成ファイルを記入");
          docCommandLineEditor.WriteMessage("\nﾌｧｲﾙ名： {0}", promptFileNameResult.StringResult);
          overwriteDialog.testData111 = promptFileNameResult.StringResult;

          // The existence check runs before the status check, so the overwrite dialog is shown
          // only for a name that already names a file.
          if (System.IO.File.Exists(promptFileNameResult.StringResult) == true)
          {
            if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(overwriteDialog) == System.Windows.Forms.DialogResult.Cancel)
            {
              docCommandLineEditor.WriteMessage("\nﾌﾟﾛｸﾞﾗﾑを中断します");
              return;
            }
          }

      // When the file prompt does not return OK, everything down to the two U steps and the
      // closing messages is skipped.
      if (promptFileNameResult.Status == PromptStatus.OK)

      {
        docCommandLineEditor.WriteMessage("\n結果は {0} です", promptFileNameResult.StringResult);
        // For a chosen name part1 the summary goes to part1.txt while the program is written to
        // part1 itself.
        string path1 = promptFileNameResult.StringResult + ".txt";

        PromptIntegerOptions pNIntOpts = new PromptIntegerOptions("\n工具送り速度は:");

        PromptIntegerResult pNIntRes = docCommandLineEditor.GetInteger(pNIntOpts);

        if (pNIntRes.Status == PromptStatus.OK)
        {
          docCommandLineEditor.WriteMessage("\n結果は {0} です", pNIntRes.Value);
          // The integer feed is stored with three decimals, e.g. 300 becomes "300.000", and parsed
          // back as a double after the dialog.
          f5.testData1 =String.Format("{0:0.000}", pNIntRes.Value);
        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", pNIntRes.Status);
          return;
        }

        PromptIntegerOptions pNIntOpts2 = new PromptIntegerOptions("\n工具回転数は:");

        PromptIntegerResult pNIntRes2 = docCommandLineEditor.GetInteger(pNIntOpts2);

        if (pNIntRes2.Status == PromptStatus.OK)
        {
          docCommandLineEditor.WriteMessage("\n結果は {0} です", pNIntRes2.Value);
          f5.testData2 = String.Format("{0:0.000}", pNIntRes2.Value);
        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", pNIntRes2.Status);
          return;
        }

      // The rapid height becomes Z in the G92 line and the G00 retract height after every depth
      // pass.
      PromptDoubleOptions hinOpts = new PromptDoubleOptions("\n早送り高さは:");

      PromptDoubleResult hinRes = docCommandLineEditor.GetDouble(hinOpts);

           if (hinRes.Status == PromptStatus.OK)
        {
          docCommandLineEditor.WriteMessage("\n結果は {0} です", hinRes.Value);
          f5.testData3 = String.Format("{0:0.000}", hinRes.Value);
        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", hinRes.Status);
          return;
        }

      // The start height is the depth of the first pass; each pass approaches at 5 above it before
      // plunging.
      PromptDoubleOptions hinOpts2 = new PromptDoubleOptions("\n加工開始高さは:");

      PromptDoubleResult hinRes2 = docCommandLineEditor.GetDouble(hinOpts2);

           if (hinRes2.Status == PromptStatus.OK)
        {
          docCommandLineEditor.WriteMessage("\n結果は {0} です", hinRes2.Value);
          f5.testData4 = String.Format("{0:0.000}", hinRes2.Value);
        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", hinRes2.Status);
          return;
        }

      // The end height is the lowest pass depth; the pass loop stops once the running depth drops
      // below it.
      PromptDoubleOptions hinOpts3 = new PromptDoubleOptions("\n加工終了高さは:");

      PromptDoubleResult hinRes3 = docCommandLineEditor.GetDouble(hinOpts3);

           if (hinRes3.Status == PromptStatus.OK)
        {
          docCommandLineEditor.WriteMessage("\n結果は {0} です", hinRes3.Value);
          f5.testData5 = String.Format("{0:0.000}", hinRes3.Value);

        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", hinRes3.Status);
          return;

        }

      // The step must be negative, which is checked only after the dialog closes; a zero or
      // positive step would never move the depth toward the end height, so the command returns
      // instead.
      PromptDoubleOptions hinOpts4 = new PromptDoubleOptions("\n加工ｽﾃｯﾌﾟは:");

      PromptDoubleResult hinRes4 = docCommandLineEditor.GetDouble(hinOpts4);

           if (hinRes4.Status == PromptStatus.OK)
        {
          docCommandLineEditor.WriteMessage("\n結果は {0} です", hinRes4.Value);
          f5.testData6 = String.Format("{0:0.000}", hinRes4.Value);
        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", hinRes4.Status);
          return;
        }

        // The setting point is stored relative to the origin: an origin at (100, 50) and a pick at
        // (120, 40) store "20.000" and "-10.000", which later form the G92 and first G00 lines.
        PromptPointOptions promptPointOptions12 = new PromptPointOptions("\n座標系設定ポイント: ");
        promptPointOptions12.BasePoint = ptFirst;
        promptPointOptions12.UseBasePoint = true;
        promptPointOptions12.UseDashedLine = true;

        PromptPointResult pPtRes12;
        pPtRes12 = docCommandLineEditor.GetPoint(promptPointOptions12);

        if (pPtRes12.Status == PromptStatus.OK)
        {
          docCommandLineEditor.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                                                    pPtRes12.Value.X, pPtRes12.Value.Y, hinRes.Value);

          f5.testData7 = String.Format("{0:0.000}", pPtRes12.Value.X-ptFirst.X);

          f5.testData8 = String.Format("{0:0.000}", pPtRes12.Value.Y-ptFirst.Y);

        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", pPtRes12.Status);
          return;
        }

      // The spacing is used twice: as the MEASURE interval for finding the start pick's distance,
      // and as the increment between successive offset copies.
      PromptDoubleOptions hinOpts6 = new PromptDoubleOptions("\nｵﾌｾｯﾄ間隔は:");

      PromptDoubleResult hinRes6 = docCommandLineEditor.GetDouble(hinOpts6);

           if (hinRes6.Status == PromptStatus.OK)
        {
          f5.testData9 = String.Format("{0:0.000}", hinRes6.Value);
          docCommandLineEditor.WriteMessage("\n結果は {0} です", hinRes6.Value);
        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", hinRes6.Status);
          return;
        }

      // The compensation code is read as a double and stored before its range is checked; only
      // exactly 0, 1 or 2 passes the check below, so 1.5 ends the command.
      PromptDoubleOptions hinOpts5 = new PromptDoubleOptions("\n工具径補正< G40--0, G41--1, G42--2 >:");

      PromptDoubleResult hinRes5 = docCommandLineEditor.GetDouble(hinOpts5);

           if (hinRes5.Status == PromptStatus.OK)
        {
          docCommandLineEditor.WriteMessage("\n工具径補正は{0}", hinRes5.Value);
          f5.testData10 = String.Format("{0}", hinRes5.Value);
        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", hinRes5.Status);
          return;
        }
        if (hinRes5.Value != 0 && hinRes5.Value != 1 && hinRes5.Value != 2)
        {
          docCommandLineEditor.WriteMessage("\n入力値が範囲外です、中断します");
          return;
        }

        // Values are parsed back only on OK; any other dialog result skips the whole machining
        // stage and falls through to the undo steps at the end.
        if (Itjp.Ijcad.ApplicationServices.Application.ShowModalDialog(f5) == System.Windows.Forms.DialogResult.OK)
      {
        double feedRate = double.Parse(f5.testData1);
        double spindleSpeed = double.Parse(f5.testData2);
        double rapidHeight = double.Parse(f5.testData3);
        double startHeight = double.Parse(f5.testData4);

        double endHeight = double.Parse(f5.testData5);
        double depthStep = double.Parse(f5.testData6);
        double offsetSpacing = double.Parse(f5.testData9);

        double settingX = double.Parse(f5.testData7);
        double settingY = double.Parse(f5.testData8);

        // rapidZ parses the same string as rapidHeight, so the two always hold the same number.
        double rapidZ = double.Parse(f5.testData3);
        int ttxx = int.Parse(f5.testData10);
        // These checks run before either output file is created, so a rejected step or spacing
        // leaves no files behind.
        if (depthStep >= 0)
        {
          docCommandLineEditor.WriteMessage("\n加工ｽﾃｯﾌﾟはマイナスの値を入力してください、中断します");
          return;
        }
        if (offsetSpacing <= 0)
        {
          docCommandLineEditor.WriteMessage("\nｵﾌｾｯﾄ間隔はプラスの値を入力してください、中断します");
          return;
        }

        // The summary writer is closed before the program file is opened, so the .txt file is
        // complete even when the command returns later.
        System.IO.StreamWriter file1 = new System.IO.StreamWriter(path1);

        file1.WriteLine("NCﾃﾞｰﾀ名=" + promptFileNameResult.StringResult);
        file1.WriteLine("");
        file1.WriteLine("工具送り速度=" + feedRate.ToString());
        file1.WriteLine("工具回転数=" + spindleSpeed.ToString());
        file1.WriteLine("早送り高さ=" + rapidHeight.ToString());
        file1.WriteLine("加工開始高さ=" + startHeight.ToString());
        file1.WriteLine("加工終了高さ=" + endHeight.ToString());
        file1.WriteLine("加工ｽﾃｯﾌﾟ=" + depthStep.ToString());

        file1.WriteLine("");
        file1.WriteLine("座標系設定 X=" + settingX.ToString("0.000"));
        file1.WriteLine("座標系設定 Y=" + settingY.ToString("0.000"));

        file1.WriteLine("ｵﾌｾｯﾄ間隔=" + offsetSpacing.ToString("0.000"));
        file1.WriteLine("");

        // The range check above leaves exactly one of these three lines to be written.
        if (ttxx == 0)
        {
      file1.WriteLine("工具径補正　G40");
        }
        if (ttxx == 1)
        {
      file1.WriteLine("工具径補正　G41");
        }
        if (ttxx == 2)
        {
      file1.WriteLine("工具径補正　G42");
        }

        file1.WriteLine("");

      file1.Close();

          // file2 is created before the try so the finally block disposes it on every exit; a
          // return inside the try skips the M05/M09/M30 footer, leaving the program without it.
          System.IO.StreamWriter file2 = new System.IO.StreamWriter(promptFileNameResult.StringResult);

        try
        {

            // The GetEnt result of classGetEnt is read for both status and ObjectId; a cancelled
            // pick returns before the reference loop starts.
            classGetEnt getEntityPolyline1 = new classGetEnt("\nポリラインを選択:");
            if (getEntityPolyline1.GetEnt.Status != PromptStatus.OK)
            {
              docCommandLineEditor.WriteMessage("\nステータス {0}", getEntityPolyline1.GetEnt.Status);
              return;
            }

        docCommandLineEditor.WriteMessage("\n図形は: {0}", getEntityPolyline1.GetEnt.ObjectId.ObjectClass.DxfName);

          // Only entities whose DXF class name is LWPOLYLINE are accepted, which is what the
          // Polyline cast below relies on.
          if ( getEntityPolyline1.GetEnt.ObjectId.ObjectClass.DxfName != "LWPOLYLINE" )
            {
              docCommandLineEditor.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します" );
              return ;
            }

        // The outer loop repeats while the user keeps picking lightweight polylines; picking
        // anything else, or Enter/Esc, ends it.
        while (getEntityPolyline1.GetEnt.Status == PromptStatus.OK && getEntityPolyline1.GetEnt.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
        {

                    // This transaction reads the reference polyline; its vertex loop leaves the
                    // first vertex in longx1, longy1 and zz1 for the A label placed after the
                    // commit.
                    using (Transaction myOwnTransactionObject21 = docDataBase.TransactionManager.StartTransaction())
                    {

                        PromptEntityResult rPPoly21 = getEntityPolyline1.GetEnt;
                        Polyline polyLine21 = myOwnTransactionObject21.GetObject(rPPoly21.ObjectId, OpenMode.ForRead, false) as Polyline;
                        vertexFlag = 0;

                        if (polyLine21 != null)
                        {
                            for (int vertexNumber21 = 0; vertexNumber21 <= polyLine21.NumberOfVertices - 1; vertexNumber21++)
                          {
                                if(vertexFlag==0)
                                {
                                    longx1 = polyLine21.GetPoint3dAt(vertexNumber21).X;
                                    longy1 = polyLine21.GetPoint3dAt(vertexNumber21).Y;

                                    zz1 = polyLine21.GetPoint3dAt(vertexNumber21).Z;

                                    vertexFlag = 1;

                                }

                                SegmentType testSegmentType = polyLine21.GetSegmentType(vertexNumber21);

                                if (data2 != 0)
                                {

                                      CircularArc3d arc34 = polyLine21.GetArcSegmentAt(vertexNumber21);

                                    Point2d point12;
                                    Vector2d vec1221, vec22221,vec33331;
                                    Point2d point3344 = Polar2Points(new Point2d(arc34.Center.X, arc34.Center.Y), 0.0, 10.0);

                                    vec1221 = (new Point2d(arc34.Center.X, arc34.Center.Y)).GetVectorTo(point3344);

                                    vec22221 = (new Point2d(arc34.Center.X, arc34.Center.Y)).GetVectorTo(new Point2d(longx2, longy2));
                                    vec33331 = vec22221;
                                    if (vertexNumber21 == polyLine21.NumberOfVertices - 1)
                                    {
                                        vec33331 = (new Point2d(arc34.Center.X, arc34.Center.Y)).GetVectorTo(new Point2d(longx3, longy3));
                                    }
                                    else
                                    {
                                        vec33331 = (new Point2d(arc34.Center.X, arc34.Center.Y)).GetVectorTo(new Point2d(polyLine21.GetPoint3dAt(vertexNumber21 + 1).X, polyLine21.GetPoint3dAt(vertexNumber21 + 1).Y));
                                    }

                                    ar1 = vec1221.GetAngleTo(vec22221);
                                    ar2 = vec1221.GetAngleTo(vec33331);
                                    xx1 = longx2 - arc34.Center.X;
                                    xx2 = longy2 - arc34.Center.Y;

                                    if(xx2<=0 )
                                    {
                                        ar1 = 6.28318 - ar1;
                                        ar2 = 6.28318 - ar2;

                                    }

                                    if(xx2 >0 && ar1 > 3.14159)
                                    {
                                        ar1 = 6.28318 - ar1;
                                        ar2 = 6.28318 - ar2;
                                    }

                                    point12 = Polar2Points(new Point2d(arc34.Center.X, arc34.Center.Y), ar1 + arc34.EndAngle, arc34.Radius);

                                    if ( arc34.Radius == 1 && arc34.Center.X ==0 && arc34.Center.Y == 0)
                                    {

                                    if (vertexNumber21 == polyLine21.NumberOfVertices - 1)
                                    {

 ba05.Add( string.Format("{0:0.000}", longx3));
ba05.Add( string.Format("{0:0.000}", longy3));

                                    }
                                    else
                                    {
                                        ba05.Add(string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21 + 1).X));
                                        ba05.Add(string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21+1).Y));

                                    }

ba05.Add( string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21).X));
ba05.Add( string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21).Y));

ba05.Add("9999.999");
ba05.Add("9999.999");

if (vertexNumber21 == polyLine21.NumberOfVertices - 1)
{
ba05.Add("0.001");

ba05.Add("0.001");
ba05.Add("0.001");
}
else
{
ba05.Add("0.000");

ba05.Add("0.000");
ba05.Add("0.000");

}

                                    }
                                    else
                                    {
                                          if (vertexNumber21 == polyLine21.NumberOfVertices - 1)
                                    {

ba05.Add( string.Format("{0:0.000}", longx3));
ba05.Add( string.Format("{0:0.000}", longy3));

                                    }
                                    else
                                    {
                                          ba05.Add(string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21 + 1).X));
                                        ba05.Add(string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21+1).Y));

                                    }

ba05.Add( string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21).X));
ba05.Add( string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21).Y));

ba05.Add(string.Format("{0:0.000}", arc34.Center.X));

ba05.Add(string.Format("{0:0.000}", arc34.Center.Y));

ba05.Add(string.Format("{0:0.000}", ar1));

ba05.Add(string.Format("{0:0.000}", arc34.Radius));

ba05.Add(string.Format("{0:0.000}", arc34.EndAngle));

                                    }

}
else
                                {

                                    CircularArc3d arc4 = polyLine21.GetArcSegmentAt(vertexNumber21);

                                    Point2d point01;
                                    Vector2d vec01, vec2, vec3;
                                    Point2d point0 = Polar2Points(new Point2d(arc4.Center.X, arc4.Center.Y), 0.0, 10.0);

                                    vec01 = (new Point2d(arc4.Center.X, arc4.Center.Y)).GetVectorTo(point0);

                                    vec2 = (new Point2d(arc4.Center.X, arc4.Center.Y)).GetVectorTo(new Point2d(polyLine21.GetPoint3dAt(vertexNumber21).X, polyLine21.GetPoint3dAt(vertexNumber21).Y));
                                    vec3 = vec2;
                                    if (vertexNumber21 == polyLine21.NumberOfVertices - 1)
                                    {
                                        vec3 = (new Point2d(arc4.Center.X, arc4.Center.Y)).GetVectorTo(new Point2d(longx3, longy3));
                                    }
                                    else
                                    {
                                        vec3 = (new Point2d(arc4.Center.X, arc4.Center.Y)).GetVectorTo(new Point2d(polyLine21.GetPoint3dAt(vertexNumber21 + 1).X, polyLine21.GetPoint3dAt(vertexNumber21 + 1).Y));
                                    }

                                    ar1 = vec01.GetAngleTo(vec2);
                                    ar2 = vec01.GetAngleTo(vec3);
                                    xx1 = polyLine21.GetPoint3dAt(vertexNumber21).X - arc4.Center.X;
                                    xx2 = polyLine21.GetPoint3dAt(vertexNumber21).Y - arc4.Center.Y;

                                    if(xx2<=0 )
                                    {
                                        ar1 = 6.28318 - ar1;
                                        ar2 = 6.28318 - ar2;

                                    }

                                    if(xx2 >0 && ar1 > 3.14159)
                                    {
                                        ar1 = 6.28318 - ar1;
                                        ar2 = 6.28318 - ar2;
                                    }

                                    point01 = Polar2Points(new Point2d(arc4.Center.X, arc4.Center.Y), ar1 + arc4.EndAngle, arc4.Radius);

                                    if (arc4.Radius == 1 && arc4.Center.X ==0 && arc4.Center.Y == 0)
                                    {

                                    if (vertexNumber21 == polyLine21.NumberOfVertices - 1)
                                    {

ba05.Add( string.Format("{0:0.000}", longx3));
ba05.Add( string.Format("{0:0.000}", longy3));

                                    }
                                    else
                                    {
                                        ba05.Add(string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21 + 1).X));
                                        ba05.Add(string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21+1).Y));

                                    }

ba05.Add( string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21).X));
ba05.Add( string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21).Y));

ba05.Add("9999.999");
ba05.Add("9999.999");

if (vertexNumber21 == polyLine21.NumberOfVertices - 1)
{
ba05.Add("0.001");

ba05.Add("0.001");
ba05.Add("0.001");
}
else
{
ba05.Add("0.000");

ba05.Add("0.000");
ba05.Add("0.000");

}

                                    }
                                    else
                                    {
                                          if (vertexNumber21 == polyLine21.NumberOfVertices - 1)
                                    {

ba05.Add( string.Format("{0:0.000}", longx3));
ba05.Add( string.Format("{0:0.000}", longy3));

                                    }
                                    else
                                    {
                                          ba05.Add(string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21 + 1).X));
                                        ba05.Add(string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21+1).Y));

                                    }

ba05.Add( string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21).X));
ba05.Add( string.Format("{0:0.000}", polyLine21.GetPoint3dAt(vertexNumber21).Y));

ba05.Add(string.Format("{0:0.000}", arc4.Center.X));

ba05.Add(string.Format("{0:0.000}", arc4.Center.Y));

ba05.Add(string.Format("{0:0.000}", ar1));

ba05.Add(string.Format("{0:0.000}", arc4.Radius));

ba05.Add(string.Format("{0:0.000}", arc4.EndAngle));

                                    }

                                    longx3 = polyLine21.GetPoint3dAt(vertexNumber21).X;
                                    longy3 = polyLine21.GetPoint3dAt(vertexNumber21).Y;

                                    data2 = data2 + 1;

                                }

                                if (vertexNumber21 == polyLine21.NumberOfVertices - 1 )
                                {
                                    longx2 = polyLine21.GetPoint3dAt(vertexNumber21).X;
                                    longy2 = polyLine21.GetPoint3dAt(vertexNumber21).Y;
                                 }
                                else
                                {
                                    longx2 = polyLine21.GetPoint3dAt(vertexNumber21 + 1).X;
                                    longy2 = polyLine21.GetPoint3dAt(vertexNumber21 + 1).Y;
                                }

                            }

                                        passState = 0;

                                        myOwnTransactionObject21.Commit();

                            // The view is switched to top and the text A is placed at the
                            // reference polyline's first vertex, height 5, rotation 0; the
                            // direction prompt refers to this end as the A point.
                            using (ResultBuffer commandBuffer = new ResultBuffer())
                            {
                                commandBuffer.Add(new TypedValue((int)LispDataType.Text, "_view"));
                                commandBuffer.Add(new TypedValue((int)LispDataType.Text, "_top"));
                                commandBuffer.Add(new TypedValue((int)LispDataType.Text, "text"));
                                commandBuffer.Add(new TypedValue((int)LispDataType.Point3d, new Point3d(longx1, longy1, zz1)));
                                commandBuffer.Add(new TypedValue((int)LispDataType.Double, 5));
                                commandBuffer.Add(new TypedValue((int)LispDataType.Double, 0));
                                commandBuffer.Add(new TypedValue((int)LispDataType.Text, "A"));

                                acedCmd(commandBuffer.ResbufObject);
                            }

                        }

             using (Transaction myOwnTransactionObject2 = dataBaseOfMe.TransactionManager.StartTransaction())

          {

        // The direction is truncated to an int before it is checked, but the check compares the
        // raw value, so 1.7 sets direction 1 for a moment and is then rejected as out of range.
        PromptDoubleOptions hinOpts21 = new PromptDoubleOptions("\n加工方向は < A点ｽﾀｰﾄ--1 or Aの逆端点ｽﾀｰﾄ--2 >:");

        PromptDoubleResult hinRes21 = docCommandLineEditor.GetDouble(hinOpts21);

           if (hinRes21.Status == PromptStatus.OK)
        {
                    direction = (int)hinRes21.Value;
                   docCommandLineEditor.WriteMessage("\n加工方向は {0} です", hinRes21.Value);

                    // A single U is sent right after a valid direction answer, before the range
                    // check below runs.
                    using (ResultBuffer commandBuffer = new ResultBuffer())
            {
                commandBuffer.Add(new TypedValue((int)LispDataType.Text, "U"));

              acedCmd(commandBuffer.ResbufObject);
            }

       }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", hinRes21.Status);
          return;
        }
        if (hinRes21.Value != 1 && hinRes21.Value != 2)
        {
          docCommandLineEditor.WriteMessage("\n入力値が範囲外です、中断します");
          return;
        }

        // The start pick is reused for the approach X/Y of every pass, as the side point for the
        // offsets, as the S label position and as the target of the distance search.
        PromptPointOptions promptPointOptions3 = new PromptPointOptions("\nスタートポイントは: ");

        PromptPointResult pPtRes3;
        pPtRes3 = docCommandLineEditor.GetPoint(promptPointOptions3);

        if (pPtRes3.Status == PromptStatus.OK)
        {
          docCommandLineEditor.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}",
                                                    pPtRes3.Value.X, pPtRes3.Value.Y, pPtRes3.Value.Z);
          startX = pPtRes3.Value.X;
          startY = pPtRes3.Value.Y;
        }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", pPtRes3.Status);
          return;
        }

           // After labelling the start pick with S, MEASURE is run on the reference polyline at
           // the offset spacing, dropping POINT objects along it that the distance search below
           // reads.
           using (ResultBuffer commandBuffer = new ResultBuffer())
            {
                  commandBuffer.Add(new TypedValue((int)LispDataType.Text, "text"));
              commandBuffer.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(pPtRes3.Value.X, pPtRes3.Value.Y)));
              commandBuffer.Add(new TypedValue((int)LispDataType.Double, 5));
              commandBuffer.Add(new TypedValue((int)LispDataType.Double, 0));
              commandBuffer.Add(new TypedValue((int)LispDataType.Text, "S"));
              commandBuffer.Add(new TypedValue((int)LispDataType.Text, "_measure"));
              commandBuffer.Add(new TypedValue((int)LispDataType.ObjectId, rPPoly21.ObjectId));

             commandBuffer.Add(new TypedValue((int)LispDataType.Double, offsetSpacing));

              acedCmd(commandBuffer.ResbufObject);

            }

            TypedValue[] acTypValAr23 = new TypedValue[1];
            {
             acTypValAr23[0] = new TypedValue((int)DxfCode.Start, "POINT");
            }
            SelectionFilter acSelFtr23 = new SelectionFilter(acTypValAr23);
            // SelectAll with a POINT filter takes every POINT object in the drawing, not only the
            // ones MEASURE just created.
            PromptSelectionResult pmptSelRes23 = docCommandLineEditor.SelectAll(acSelFtr23);
            data2 = 0;
            if (pmptSelRes23.Status == PromptStatus.OK)
            {
                ObjectIdCollection SelIdsCol23 = new ObjectIdCollection(pmptSelRes23.Value.GetObjectIds());

                            using (Transaction myOwnTransaction23 = myDocument.TransactionManager.StartTransaction())
                            {
                                // nearestDistance starts large so the first measured distance always replaces
                                // it; it ends as the nearest point distance to the start pick.
                                nearestDistance = 10000;
                                foreach (ObjectId _id in SelIdsCol23)
                                {

                                using (Entity descEntity = (myOwnTransaction23.GetObject
                                                                      (_id, OpenMode.ForWrite)) as Entity)
                                    {

                                        Point3dCollection myVertices = new Point3dCollection();
                                        // For a POINT entity the stretch points give its location;
                                        // the distance is measured in XY with Z dropped, so
                                        // nearestDistance approximates the start pick's distance
                                        // to the polyline at the sampling spacing.
                                        descEntity.GetStretchPoints(myVertices);

                                        foreach (Point3d myPoint23 in myVertices)
                                        {
                                            distance = (new Point3d(pPtRes3.Value.X, pPtRes3.Value.Y, 0)).DistanceTo(new Point3d(myPoint23.X, myPoint23.Y, 0));

                                            if (distance <= nearestDistance)
                                            {
                                                nearestDistance = distance;
                                            }
                                        }

                                    }

                                    // Each point is erased after it has been measured so the
                                    // MEASURE markers do not remain in the drawing.
                                    DBObject dBObject23 = myOwnTransaction23.GetObject(_id, OpenMode.ForWrite);
                                    dBObject23.Erase();

                                }

                            }

            }
            // When SelectAll finds no points, nearestDistance keeps its previous value, 0 on the
            // first reference polyline, so the offset loop below makes no copies.
            docCommandLineEditor.WriteMessage("\nxxx  {0}", nearestDistance);

        PromptDoubleOptions hinOpts134 = new PromptDoubleOptions("\n加工ﾗｲﾝのｵﾌｾｯﾄは <Yes--1 or No--2 >:");

        PromptDoubleResult hinRes134 = docCommandLineEditor.GetDouble(hinOpts134);

           if (hinRes134.Status == PromptStatus.OK)
        {
                    // direction is read again from the direction answer, so the Yes/No answer here does
                    // not change the direction.
                    direction = (int)hinRes21.Value;
                   docCommandLineEditor.WriteMessage("\nｵﾌｾｯﾄは {0} です", hinRes134.Value);

       }
        else
        {
          docCommandLineEditor.WriteMessage("\nステータス {0}", hinRes134.Status);
          return;
        }

        // With answer 1 the polyline is offset toward the start point repeatedly, e.g. spacing 2
        // and nearestDistance 7 gives offsets at 2, 4 and 6.
        if (hinRes134.Value == 1)
                {
                    // The first copy is placed one spacing away from the reference polyline.
                    offsetDistance = offsetSpacing;

                   // The loop ends once the next offset distance reaches nearestDistance; the spacing was
                   // checked to be positive above.
                   while (nearestDistance > offsetDistance)
                    {

                         // OFFSET is answered with the distance, the reference polyline and the
                         // start pick as side point, then an empty string ends the command; each
                         // copy is taken from the reference polyline, not from the previous copy.
                         using (ResultBuffer commandBuffer = new ResultBuffer())
            {
                commandBuffer.Add(new TypedValue((int)LispDataType.Text, "_offset"));

              commandBuffer.Add(new TypedValue((int)LispDataType.Double, offsetDistance));
              commandBuffer.Add(new TypedValue((int)LispDataType.ObjectId, rPPoly21.ObjectId));
              commandBuffer.Add(new TypedValue((int)LispDataType.Point3d, pPtRes3.Value));

              commandBuffer.Add(new TypedValue((int)LispDataType.Text, ""));

              acedCmd(commandBuffer.ResbufObject);

            }

                        offsetDistance = offsetDistance + offsetSpacing;
                    }

                }

          myOwnTransactionObject2.Commit();

          longx1 = pPtRes3.Value.X;
          longy1 = pPtRes3.Value.Y;

            }

            // POINT objects are selected and erased once more in a transaction that is committed,
            // so these erasures persist.
            TypedValue[] acTypValAr23234 = new TypedValue[1];
            {
                acTypValAr23234[0] = new TypedValue((int)DxfCode.Start, "POINT");
            }
            SelectionFilter acSelFtr2323 = new SelectionFilter(acTypValAr23234);
            PromptSelectionResult pmptSelRes23234 = docCommandLineEditor.SelectAll(acSelFtr2323);
            if (pmptSelRes23234.Status == PromptStatus.OK)
            {
                ObjectIdCollection SelIdsCol23234 = new ObjectIdCollection(pmptSelRes23234.Value.GetObjectIds());

                using (Transaction myOwnTransaction232 = myDocument.TransactionManager.StartTransaction())
                {

                    foreach (ObjectId _id in SelIdsCol23234)
                    {

                        using (Entity descEntity = (myOwnTransaction232.GetObject
                                                              (_id, OpenMode.ForWrite)) as Entity)
                        {
                            Point3dCollection myVertices = new Point3dCollection();
                            descEntity.GetStretchPoints(myVertices);

                            DBObject dBObject23243 = myOwnTransaction232.GetObject(_id, OpenMode.ForWrite);
                            dBObject23243.Erase();
                        }

                    }
                    myOwnTransaction232.Commit();

              }

            }

                                // One transaction spans all machining picks of this reference
                                // polyline and is committed once at the end, which keeps the
                                // colour changes made inside it.
                                using (Transaction myOwnTransactionObject = dataBaseOfMe.TransactionManager.StartTransaction())
                                {

          depth1 = startHeight;

                    // The header runs only while data4 is 0: absolute mode, coordinate setting,
                    // spindle speed, spindle on, coolant on, feed, then a rapid move to the
                    // setting point.
                    if (data4 == 0)
                    {

              file2.WriteLine("%");
              file2.WriteLine("G90");
              // With setting X 20, Y -10 and rapid height 50 this writes
              // G92X20.000Y-10.000Z50.000.
              file2.WriteLine("G92X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", settingX, settingY, rapidZ);
              // The "0" format rounds to a whole number, so a speed of 1200.6 is written as S1201.
              file2.WriteLine("S{0:0}", spindleSpeed);
              file2.WriteLine("M03");
              file2.WriteLine("M08");
              file2.WriteLine("F{0:0}", feedRate);

              file2.WriteLine("G00X{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", settingX, settingY, rapidZ);
              data4 = 1;

            }

            ba05.Clear();

            // Machining polylines are picked separately from the reference; each accepted pick is
            // turned into records and cut at all depths before the next pick.
            classGetEnt getEntityPolyline21 = new classGetEnt("\n加工のポリラインを選択:");
            PromptEntityResult rPPPoly213 = getEntityPolyline21.GetEnt;
            if (rPPPoly213.Status != PromptStatus.OK)
            {
              docCommandLineEditor.WriteMessage("\nステータス {0}", rPPPoly213.Status);
              return;
            }

            docCommandLineEditor.WriteMessage("\n図形は:{0}", rPPPoly213.ObjectId.ObjectClass.DxfName);

            if (rPPPoly213.ObjectId.ObjectClass.DxfName != "LWPOLYLINE")
            {
              docCommandLineEditor.WriteMessage("\nﾎﾟﾘﾗｲﾝ図形ではありません、中断します");
              return;
            }

            vertexFlag = 0;

            while (rPPPoly213.Status == PromptStatus.OK && rPPPoly213.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
            {

              // data2 is reset for each machining polyline so its vertex 0 takes the first-record
              // path and stores longx3/longy3.
              data2 = 0;

              Polyline polyLine22 = myOwnTransactionObject.GetObject(rPPPoly213.ObjectId, OpenMode.ForRead, false) as Polyline;

              // The polyline is opened for read, so it is upgraded to write just long enough to
              // set colour index 3, marking it as already machined.
              polyLine22.UpgradeOpen();
              polyLine22.ColorIndex = 3;
              polyLine22.DowngradeOpen();

              if (rPPPoly213.Status == PromptStatus.OK)
              {

                    if (direction == 1)
                    {
                        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(0).X));
                        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(0).Y));

                        ba06.Add(string.Format("{0:0.000}", longx1));
                        ba06.Add(string.Format("{0:0.000}", longy1));
                        ba06.Add("9999.999");
                        ba06.Add("9999.999");

                        ba06.Add("0.000");
                        ba06.Add("0.000");
                        ba06.Add("0.000");

                    }
                    else
                    {
                        ba06.Add("0.000");
                        ba06.Add("0.000");

                        ba06.Add("0.000");

                        ba06.Add("9999.999");
                        ba06.Add("9999.999");

                        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(0).Y));

                        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(0).X));

                        ba06.Add(string.Format("{0:0.000}", longy1));
                        ba06.Add(string.Format("{0:0.000}", longx1));

                    }

                // ba06 is emptied right after its header record is appended to ba05, so the list
                // the depth loop replays starts with the first segment record.
                ba05.AddRange(ba06);
                ba06.Clear();

                // Each vertex adds one nine-string record to ba06: next vertex X/Y, current vertex
                // X/Y, arc center X/Y, ar1, radius and EndAngle, with the next vertex of the last
                // one taken from longx3/longy3.
                for (int vertexNumber21 = 0; vertexNumber21 <= polyLine22.NumberOfVertices - 1; vertexNumber21++)
                {

                  SegmentType testSegmentType = polyLine22.GetSegmentType(vertexNumber21);

                  // Vertices after the first use longx2/longy2, which the previous iteration set
                  // to this vertex, as the point whose angle around the arc center is measured.
                  if (data2 != 0)
                  {

                    CircularArc3d arc3 = polyLine22.GetArcSegmentAt(vertexNumber21);

                    Point2d point1;
                    Vector2d vec1, vec221, vec332;
                    // Angles are measured from the vector toward Polar2Points(center, 0.0, 10.0),
                    // so ar1 is taken against that fixed reference direction.
                    Point2d point34 = Polar2Points(new Point2d(arc3.Center.X, arc3.Center.Y), 0.0, 10.0);

                    vec1 = (new Point2d(arc3.Center.X, arc3.Center.Y)).GetVectorTo(point34);

                    vec221 = (new Point2d(arc3.Center.X, arc3.Center.Y)).GetVectorTo(new Point2d(longx2, longy2));
                    vec332 = vec221;
                    if (vertexNumber21 == polyLine22.NumberOfVertices - 1)
                    {
                        vec332 = (new Point2d(arc3.Center.X, arc3.Center.Y)).GetVectorTo(new Point2d(longx3, longy3));
                    }
                    else
                    {
                        vec332 = (new Point2d(arc3.Center.X, arc3.Center.Y)).GetVectorTo(new Point2d(polyLine22.GetPoint3dAt(vertexNumber21 + 1).X, polyLine22.GetPoint3dAt(vertexNumber21 + 1).Y));
                    }

                    ar1 = vec1.GetAngleTo(vec221);
                    ar2 = vec1.GetAngleTo(vec332);
                    xx1 = longx2 - arc3.Center.X;
                    xx2 = longy2 - arc3.Center.Y;

                                    // The flip gives a full-turn angle for vertices at or below
                                    // the center's Y: an angle of 1.5708 with xx2 = -5 becomes
                                    // 6.28318 - 1.5708 = 4.71238.
                                    if(xx2<=0 )
                                    {
                                        ar1 = 6.28318 - ar1;
                                        ar2 = 6.28318 - ar2;

                                    }

                                    if(xx2 >0 && ar1 > 3.14159)
                                    {
                                        ar1 = 6.28318 - ar1;
                                        ar2 = 6.28318 - ar2;
                                    }

                                    point1 = Polar2Points(new Point2d(arc3.Center.X, arc3.Center.Y), ar1 + arc3.EndAngle, arc3.Radius);

// A returned arc of radius 1 centered at the origin is recorded as a straight segment: both center
// fields become 9999.999, which the writer reads as a linear move.
if (arc3.Radius == 1 && arc3.Center.X ==0 && arc3.Center.Y == 0)
{

// For the last vertex the next point is longx3/longy3, vertex 0, so the final record runs from the
// last vertex back to the first.
if (vertexNumber21 == polyLine22.NumberOfVertices - 1)
    {

        ba06.Add( string.Format("{0:0.000}", longx3));
        ba06.Add( string.Format("{0:0.000}", longy3));

    }
    else
    {
        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21 + 1).X));
        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21+1).Y));

    }

        ba06.Add( string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21).X));
        ba06.Add( string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21).Y));

        ba06.Add("9999.999");
        ba06.Add("9999.999");

    // The last record carries 0.001 in its final three fields and the others carry 0.000; the
    // writer uses these markers to recognise the closing segment.
    if (vertexNumber21 == polyLine22.NumberOfVertices - 1)
    {
        ba06.Add("0.001");

        ba06.Add("0.001");
        ba06.Add("0.001");
    }
     else
    {
        ba06.Add("0.000");

        ba06.Add("0.000");
        ba06.Add("0.000");

    }

}
else
{
    if (vertexNumber21 == polyLine22.NumberOfVertices - 1)
    {

        ba06.Add( string.Format("{0:0.000}", longx3));
        ba06.Add( string.Format("{0:0.000}", longy3));

    }
    else
    {
        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21 + 1).X));
        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21+1).Y));

    }

        ba06.Add( string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21).X));
        ba06.Add( string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21).Y));

        // Arc records keep the center, ar1, radius and EndAngle, each rounded to three decimals,
        // which is why the writer compares arc end points with a 0.1 tolerance.
        ba06.Add(string.Format("{0:0.000}", arc3.Center.X));

        ba06.Add(string.Format("{0:0.000}", arc3.Center.Y));

        ba06.Add(string.Format("{0:0.000}", ar1));

        ba06.Add(string.Format("{0:0.000}", arc3.Radius));
        ba06.Add(string.Format("{0:0.000}", arc3.EndAngle));

    }

                  longx1 = polyLine22.GetPoint3dAt(vertexNumber21).X;
                  longy1 = polyLine22.GetPoint3dAt(vertexNumber21).Y;

          }
          else
          {

                    // This path runs only for vertex 0, where data2 is still 0; it reads the
                    // vertex directly instead of from longx2.
                    CircularArc3d arc4 = polyLine22.GetArcSegmentAt(vertexNumber21);

                    Point2d point01;
                    Vector2d vec01, vec2, vec3;
                    Point2d point0 = Polar2Points(new Point2d(arc4.Center.X, arc4.Center.Y), 0.0, 10.0);

                    vec01 = (new Point2d(arc4.Center.X, arc4.Center.Y)).GetVectorTo(point0);

                    vec2 = (new Point2d(arc4.Center.X, arc4.Center.Y)).GetVectorTo(new Point2d(polyLine22.GetPoint3dAt(vertexNumber21).X, polyLine22.GetPoint3dAt(vertexNumber21).Y));
                    vec3 = vec2;
                    if (vertexNumber21 == polyLine22.NumberOfVertices - 1)
                    {
                        vec3 = (new Point2d(arc4.Center.X, arc4.Center.Y)).GetVectorTo(new Point2d(longx3, longy3));
                    }
                    else
                    {
                        vec3 = (new Point2d(arc4.Center.X, arc4.Center.Y)).GetVectorTo(new Point2d(polyLine22.GetPoint3dAt(vertexNumber21 + 1).X, polyLine22.GetPoint3dAt(vertexNumber21 + 1).Y));
                    }

                    ar1 = vec01.GetAngleTo(vec2);
                    ar2 = vec01.GetAngleTo(vec3);
                    xx1 = polyLine22.GetPoint3dAt(vertexNumber21).X - arc4.Center.X;
                    xx2 = polyLine22.GetPoint3dAt(vertexNumber21).Y - arc4.Center.Y;

                                    if(xx2<=0 )
                                    {
                                        ar1 = 6.28318 - ar1;
                                        ar2 = 6.28318 - ar2;

                                    }

                                    if(xx2 >0 && ar1 > 3.14159)
                                    {
                                        ar1 = 6.28318 - ar1;
                                        ar2 = 6.28318 - ar2;
                                    }

                                    point01 = Polar2Points(new Point2d(arc4.Center.X, arc4.Center.Y), ar1 + arc4.EndAngle, arc4.Radius);

                                    if (arc4.Radius == 1 && arc4.Center.X ==0 && arc4.Center.Y == 0 )
                                    {

                                    if (vertexNumber21 == polyLine22.NumberOfVertices - 1)
                                    {

ba06.Add( string.Format("{0:0.000}", longx3));
ba06.Add( string.Format("{0:0.000}", longy3));

                                    }
                                    else
                                    {
                                        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21 + 1).X));
                                        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21+1).Y));

                                    }

ba06.Add( string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21).X));
ba06.Add( string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21).Y));

ba06.Add("9999.999");
ba06.Add("9999.999");

if (vertexNumber21 == polyLine22.NumberOfVertices - 1)
{
ba06.Add("0.001");

ba06.Add("0.001");
ba06.Add("0.001");
}
else
{
ba06.Add("0.000");

ba06.Add("0.000");
ba06.Add("0.000");

}

                                    }
                                    else
                                    {
                                          if (vertexNumber21 == polyLine22.NumberOfVertices - 1)
                                    {

ba06.Add( string.Format("{0:0.000}", longx3));
ba06.Add( string.Format("{0:0.000}", longy3));

                                    }
                                    else
                                    {
                                          ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21 + 1).X));
                                        ba06.Add(string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21+1).Y));

                                    }

ba06.Add( string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21).X));
ba06.Add( string.Format("{0:0.000}", polyLine22.GetPoint3dAt(vertexNumber21).Y));

ba06.Add(string.Format("{0:0.000}", arc4.Center.X));

ba06.Add(string.Format("{0:0.000}", arc4.Center.Y));

ba06.Add(string.Format("{0:0.000}", ar1));

ba06.Add(string.Format("{0:0.000}", arc4.Radius));
ba06.Add(string.Format("{0:0.000}", arc4.EndAngle));

                                    }

                  // Storing vertex 0 here and raising data2 to 1 makes the last record close back
                  // to this vertex and sends every later vertex through the other path.
                  longx3 = polyLine22.GetPoint3dAt(vertexNumber21).X;
                  longy3 = polyLine22.GetPoint3dAt(vertexNumber21).Y;

                  data2 = data2 + 1;

          }

                // longx2/longy2 become the next vertex, which the following iteration reads as its
                // current vertex; at the last vertex there is no next one, so it stays on this
                // vertex.
                if (vertexNumber21 == polyLine22.NumberOfVertices - 1)
               {
                  longx2 = polyLine22.GetPoint3dAt( vertexNumber21 ).X;
                  longy2 = polyLine22.GetPoint3dAt( vertexNumber21 ).Y;
                }
              else
                {
                  longx2 = polyLine22.GetPoint3dAt(vertexNumber21 + 1).X;
                  longy2 = polyLine22.GetPoint3dAt(vertexNumber21 + 1).Y;
                }

                longx1 = polyLine22.GetPoint3dAt(vertexNumber21).X;
                longy1 = polyLine22.GetPoint3dAt(vertexNumber21).Y;

              }

              passState = 0;

              }
              else
              {

                docCommandLineEditor.WriteMessage("\nポリラインではありません");
              }

              // Reversing the flat list reverses both the order of records and the order of fields
              // inside each record, which is why the direction-2 reader assigns fields in mirror
              // order.
              if (direction == 2)
              {

                ba06.Reverse();

              }

              passState = 0;

        int loopMode = 2;

        longx2 = 999;
        longy2 = 999;

        int passStarted = 0;
        int compFlag = 0;

        // The depth restarts at the start height for each machining polyline, and depthFlag is
        // reset so the end-height clamp can happen again.
        depth1 = startHeight;

        depthFlag = 0;

                    // With start 0, end -5 and step -2 the passes run at 0, -2, -4 and, after the
                    // clamp, -5; if the start height is below the end height no pass runs.
                    while (depth1 >= endHeight)
            {

                if(loopMode ==2)
                {
                          passState = 0;
                }

                if (loopMode == 1 && passState == 1)
                {
                          passState = 2;
                }

                if (loopMode == 1 && passState == 3 )
                {
                          passState = 2;
                }

                // passStarted is cleared so the first record of each pass writes the approach and
                // plunge before its own move.
                passStarted = 0;

                    foreach (string _ttt5 in ba06)
                    {

                      // With direction 1 the fields arrive as to X/Y, from X/Y, center X/Y, angle,
                      // radius and end angle; with direction 2 the same fields arrive in mirror
                      // order.
                      if (data1 == 0)
                      {
                        if (direction == 1)
                        {
                          toX = double.Parse(_ttt5);
                        }
                        else
                        {
                          endAngleS = double.Parse(_ttt5);
                        }
                        data1 = 1;
                      }
                      else if (data1 == 1)
                      {
                          if (direction == 1)
                          {
                          toY = double.Parse(_ttt5);
                          }
                          else
                          {
                          radiusS = double.Parse(_ttt5);
                          }
                           data1 = 2;
                      }
                      else if (data1 == 2)
                      {
                            if (direction == 1)
                            {
                            fromX = double.Parse(_ttt5);
                            }
                            else
                            {
                            angleS = double.Parse(_ttt5);
                            }
                             data1 = 3;
                      }
                      else if (data1 == 3)
                      {
                                  if (direction == 1)
                                  {
                                  fromY = double.Parse(_ttt5);
                                  }
                                  else
                                  {
                                  cenY = double.Parse(_ttt5);
                                  }
                                   data1 = 4;
                      }
                      else if (data1 == 4)
                      {
                                  // Position 4 is the middle of nine, so it holds the center X in
                                  // both the stored and the reversed order and needs no direction
                                  // test.
                                  cenX = double.Parse(_ttt5);
                                  data1 = 5;
                      }
                      else if (data1 == 5)
                      {
                                      if (direction == 1)
                                      {
                                      cenY = double.Parse(_ttt5);
                                      }
                                      else
                                      {
                                      fromY = double.Parse(_ttt5);
                                      }
                                       data1 = 6;
                      }
                      else if (data1 == 6)
                      {
                                          if (direction == 1)
                                          {
                                          angleS = double.Parse(_ttt5);
                                          }
                                          else
                                          {
                                          fromX = double.Parse(_ttt5);
                                          }
                                           data1 = 7;
                      }
                      else if (data1 == 7)
                      {
                                              if (direction == 1)
                                              {
                                              radiusS = double.Parse(_ttt5);
                                              }
                                              else
                                              {
                                              toY = double.Parse(_ttt5);
                                              }
                                               data1 = 8;
                      }
                      else if (data1 == 8)
                      {
                                                      if (direction == 1)
                                                      {
                                                      endAngleS = double.Parse(_ttt5);
                                                      }
                                                      else
                                                      {
                                                      toX = double.Parse(_ttt5);
                                                      }

                                                       // After the ninth field the record is complete, so
                                                       // data1 wraps to 0 and the record is emitted below.
                                                       data1 = 0;

                                                     if (passStarted == 0)
                                                     {

                docCommandLineEditor.WriteMessage("\nNCデータ作成中です。お待ちください。");

                if (direction == 1)
                {
                  // The approach goes to the start pick relative to the origin, e.g. start (130,
                  // 60) and origin (100, 50) give X30.000Y10.000, then to 5 above the start height
                  // and a G01 plunge to the current depth.
                  file2.WriteLine("X{0:0.000}Y{1:0.000}", startX - ptFirst.X, startY - ptFirst.Y);

                  if (ttxx == 0)
                  {
                    file2.WriteLine("Z{0:0.000}", startHeight + 5);
                    file2.WriteLine("G01Z{0:0.000}", depth1);

                    // In direction 1 the lead-in goes to the first record's from point, vertex 0,
                    // with G40, G41 or G42 (D1 for the last two); compFlag 1 then makes later
                    // moves plain G01.
                    file2.WriteLine("G40G01X{0:0.000}Y{1:0.000}", fromX - ptFirst.X, fromY - ptFirst.Y);

                    compFlag = 1;
                  }

              if (ttxx == 1)
                  {
                    file2.WriteLine("Z{0:0.000}", startHeight + 5);
                    file2.WriteLine("G01Z{0:0.000}", depth1);

                    file2.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", fromX - ptFirst.X, fromY - ptFirst.Y);
                    compFlag = 1;
                  }

              if (ttxx == 2)
                  {
                    file2.WriteLine("Z{0:0.000}", startHeight + 5);
                    file2.WriteLine("G01Z{0:0.000}", depth1);

                    file2.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", fromX - ptFirst.X, fromY - ptFirst.Y);
                    compFlag = 1;
                  }

              }
                else
                {

                // Direction 2 writes the same approach and plunge but no lead-in move; compFlag 0
                // makes the first record's move carry the compensation code instead.
                file2.WriteLine("X{0:0.000}Y{1:0.000}", startX - ptFirst.X, startY - ptFirst.Y);

                  if (ttxx == 0)
                  {
                    file2.WriteLine("Z{0:0.000}", startHeight + 5);
                    file2.WriteLine("G01Z{0:0.000}", depth1);
                  }

              if (ttxx == 1)
                  {
                    file2.WriteLine("Z{0:0.000}", startHeight + 5);
                    file2.WriteLine("G01Z{0:0.000}", depth1);
                  }

              if (ttxx == 2)
                  {
                    file2.WriteLine("Z{0:0.000}", startHeight + 5);
                    file2.WriteLine("G01Z{0:0.000}", depth1);
                  }

                  compFlag = 0;

                }

                passState = 1;
                                                     }

                passStarted = 1;

                if (loopMode == 1 && passState == 2 && compFlag == 0)
                {
                    passState = 3;
                }

                                        // Records are stored in polyline order, so direction 2
                                        // swaps from and to, using longx2/longy2 as the buffer, to
                                        // make the move run back toward the record's start vertex.
                                        if (direction == 2)
                                        {
                                            longx2 = fromX;
                                            longy2 = fromY;

                                            fromX = toX;
                                            fromY = toY;

                                            toX = longx2;
                                            toY = longy2;
                                        }
                                        else
                                        {
                                             longx2 = toX;
                                             longy2 = toY;
                                        }

                                         // The 9999.999 center marks a straight record, which is
                                         // written as a linear move instead of an arc.
                                         if (cenX == 9999.999 && cenY == 9999.999)
                                         {

                                             // All three 0.001 markers identify the closing record
                                             // from the last vertex back to vertex 0.
                                             if (angleS == 0.001 && radiusS == 0.001 && endAngleS == 0.001)
                                             {
                                                 // With loopMode at 2, a direction-1 closing record
                                                 // writes no move, so the cut ends at the last vertex
                                                 // and the shape stays open.
                                                 if (direction == 1)
                                                 {

                                                     if (!(toX == 0 && toY == 0))
                                                     {
                                                         if (loopMode == 1)
                                                         {

                                                             if (compFlag == 1)
                                                             {
                                                                 file2.WriteLine("G01X{0:0.000}Y{1:0.000}", toX - ptFirst.X, toY - ptFirst.Y);
                                                             }
                                                             else
                                                             {

                                              if (ttxx == 0)
                                                           {
                                                  file2.WriteLine("G40G01X{0:0.000}Y{1:0.000}", toX - ptFirst.X, toY - ptFirst.Y);
                                                          }

                                              if (ttxx == 1)
                                                          {
                                                       file2.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", toX - ptFirst.X, toY - ptFirst.Y);
                                                          }

                                              if (ttxx == 2)
                                                          {
                                                       file2.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", toX - ptFirst.X, toY - ptFirst.Y);
                                                          }

                                              compFlag = 1;

                                                             }

                                                         }
                                                     }
                                                 }
                                                 else
                                                 {
                                                     // In direction 2 the closing record is read first
                                                     // after the reverse, and its to point is the last
                                                     // vertex; with compFlag still 0 from the approach,
                                                     // this move carries the compensation code and acts
                                                     // as the lead-in.
                                                     if (toX == 0 && toY == 0)
                                                     {
                                                         if (compFlag == 1)
                                                         {
                                                             file2.WriteLine("G01X{0:0.000}Y{1:0.000}", toX - ptFirst.X, toY - ptFirst.Y);
                                                         }
                                                         else
                                                         {

                           if (ttxx == 0)
                                          {
                               file2.WriteLine("G40G01X{0:0.000}Y{1:0.000}", toX - ptFirst.X, toY - ptFirst.Y);
                                          }

                                                          if (ttxx == 1)
                                                          {
                                       file2.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", toX - ptFirst.X, toY - ptFirst.Y);
                                                          }

                                                          if (ttxx == 2)
                                                          {
                                       file2.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", toX - ptFirst.X, toY - ptFirst.Y);
                                                          }

                                                             compFlag = 1;

                                                         }
                                                     }
                                                     else
                                                     {

                                                         if (loopMode == 2)
                                                         {

                                                             if (compFlag == 1)
                                                             {
                                                                 file2.WriteLine("G01X{0:0.000}Y{1:0.000}", toX - ptFirst.X, toY - ptFirst.Y);
                                                             }
                                                             else
                                                             {

                                              if (ttxx == 0)
                                                           {
                                                  file2.WriteLine("G40G01X{0:0.000}Y{1:0.000}", toX - ptFirst.X, toY - ptFirst.Y);
                                                          }

                                              if (ttxx == 1)
                                                          {
                                                       file2.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", toX - ptFirst.X, toY - ptFirst.Y);
                                                          }

                                              if (ttxx == 2)
                                                          {
                                                       file2.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", toX - ptFirst.X, toY - ptFirst.Y);
                                                          }

                                                  compFlag = 1;

                                                             }

                                                         }
                                                         else
                                                         {

                                                             if (compFlag == 1)
                                                             {
                                                                 file2.WriteLine("G01X{0:0.000}Y{1:0.000}", fromX - ptFirst.X, fromY - ptFirst.Y);
                                                             }
                                                             else
                                                             {

                                              if (ttxx == 0)
                                                           {
                                                  file2.WriteLine("G40G01X{0:0.000}Y{1:0.000}", fromX - ptFirst.X, fromY - ptFirst.Y);
                                                          }

                                              if (ttxx == 1)
                                                          {
                                                       file2.WriteLine("G41G01X{0:0.000}Y{1:0.000}D1", fromX - ptFirst.X, fromY - ptFirst.Y);
                                                          }

                                              if (ttxx == 2)
                                                          {
                                                       file2.WriteLine("G42G01X{0:0.000}Y{1:0.000}D1", fromX - ptFirst.X, fromY - ptFirst.Y);
                                                          }

                                                  compFlag = 1;

                                                             }

                                                         }
                                                     }
                                                 }
                                             }
                                             else
                                             {
                                                 // Straight records that are not the closing one
                                                 // become a plain G01 to the to point.
                                                 file2.WriteLine("G01X{0:0.000}Y{1:0.000}", toX - ptFirst.X, toY - ptFirst.Y);
                                             }

                                          longx2 = toX;
                                          longy2 = toY;

                                         }
                                         else
                                     {

                                         // kk1 and pp1 are the points Polar2Points gives at angleS
                                         // plus and minus endAngleS on the arc's circle; they
                                         // choose between G03 and G02 below.
                                         Point2d kk1 = Polar2Points(new Point2d(cenX, cenY), angleS + endAngleS, radiusS);

                                         Point2d pp1 = Polar2Points(new Point2d(cenX, cenY), angleS - endAngleS, radiusS);

                                         if (direction == 1)
                                         {

                                             // G03 is chosen when the to point lies within 0.1 of
                                             // kk1 in both X and Y, e.g. to (10.0, 5.0) and kk1
                                             // (10.05, 5.02); I/J are center minus from, so center
                                             // (10, 0) and from (15, 0) give I-5.000J0.000 with no
                                             // origin shift.
                                             if (toX > kk1.X - 0.1 && toX < kk1.X + 0.1 && toY > kk1.Y - 0.1 && toY < kk1.Y + 0.1)
                                             {
                                                 file2.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", toX - ptFirst.X, toY - ptFirst.Y, cenX - fromX, cenY - fromY);
                                                 longx2 = toX;
                                                 longy2 = toY;
                                             }
                                             else
                                             {
                                                 file2.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", toX - ptFirst.X, toY - ptFirst.Y, cenX - fromX, cenY - fromY);
                                                 longx2 = toX;
                                                 longy2 = toY;
                                             }

                                         }

                                         else
                                         {

                                             // In direction 2 the test uses the from point, which
                                             // after the swap is the record's stored to point,
                                             // against pp1.
                                             if (fromX > pp1.X - 0.1 && fromX < pp1.X + 0.1 && fromY > pp1.Y - 0.1 && fromY < pp1.Y + 0.1)
                                             {
                                                 file2.WriteLine("G03X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", toX - ptFirst.X, toY - ptFirst.Y, cenX - fromX, cenY - fromY);
                                                 longx2 = toX;
                                                 longy2 = toY;
                                             }
                                             else
                                             {
                                                 file2.WriteLine("G02X{0:0.000}Y{1:0.000}I{2:0.000}J{3:0.000}", toX - ptFirst.X, toY - ptFirst.Y, cenX - fromX, cenY - fromY);
                                                 longx2 = toX;
                                                 longy2 = toY;
                                             }

                                         }

                                     }

                      }

                    }

               // depthStep is negative, so each pass goes deeper, e.g. -4 plus -2 gives -6.
               depth1 = depth1 + depthStep;

               // A step past the end height is clamped once to the end height, so the last pass
               // cuts exactly there, unless the last pass was already there.
               if (endHeight > depth1 && depthFlag == 0 && depth1 - depthStep > endHeight)
               {
                   depth1 = endHeight;
                   depthFlag = 1;
               }

              // Compensation is cancelled and the tool retracts to the rapid height after every
              // pass, so the next pass starts from a fresh approach.
              file2.WriteLine("G40");
              file2.WriteLine("G00Z{0, 0:F3}", rapidZ);

        }

                  // Picking another polyline continues with a new cut; picking something else, or
                  // Enter/Esc, ends the inner loop.
                  getEntityPolyline21 = new classGetEnt("\n加工のポリラインを選択:");
                  rPPPoly213 = getEntityPolyline21.GetEnt;

                  // ba06 is cleared before the next machining polyline so its records do not pile
                  // up with the ones just cut.
                  ba06.Clear();

                }
                // The commit keeps the colour changes made to every machining polyline picked
                // under this reference polyline.
                myOwnTransactionObject.Commit();

                                }
                    }

                    // The outer pick is made only after the inner loop ends, so each new reference
                    // polyline gets its own direction, start point and offset prompts.
                    getEntityPolyline1 = new classGetEnt("\nポリラインを選択:");

             }

              // The footer is written once after all reference polylines: spindle stop, coolant
              // off, program end and the closing percent sign.
              file2.WriteLine("M05");
              file2.WriteLine("M09");
              file2.WriteLine("M30");
              file2.WriteLine("%");

              // The program file is closed here on the normal path; the finally block disposes it
              // again, which also covers every early return.
              file2.Close();

              // A REDO is sent once the program file has been closed.
              using (ResultBuffer commandBuffer = new ResultBuffer())
            {
              commandBuffer.Add(new TypedValue((int)LispDataType.Text, "REDO"));

              acedCmd(commandBuffer.ResbufObject);
            }

        }
        finally
        {

          // file2 is created before the try, so this disposal runs on every exit from the
          // machining stage, including the early returns.
          if (file2 != null)
            file2.Dispose();

        }

      }
}

                      // Two U steps are sent after the machining stage, and also when the file
                      // prompt or the dialog was not accepted.
                      using (ResultBuffer commandBuffer = new ResultBuffer())
            {
              commandBuffer.Add(new TypedValue((int)LispDataType.Text, "U"));
              commandBuffer.Add(new TypedValue((int)LispDataType.Text, "U"));

              acedCmd(commandBuffer.ResbufObject);
            }

      docCommandLineEditor.WriteMessage("\n　");
      docCommandLineEditor.WriteMessage("\n　");
      docCommandLineEditor.WriteMessage("\nNC-POK3");

      docCommandLineEditor.WriteMessage("\n終了します");

 }    else
            {  MessageBox.Show("体験期限が過ぎました","体験版");

            }

    }

  }

}
