/*
 * Implements the NC-ANA command, which builds a table of hole positions from circles picked in the
 * drawing. After the user picks an origin, a table corner and the objects, and then chooses a Z
 * mode, each circle becomes a record. The record holds the circle's centre relative to the origin,
 * its radius and a numeric type key made from radius, layer, linetype, colour index and optionally
 * centre Z. Circles sharing a centre are merged into one hole that keeps the largest radius and
 * the sum of their keys; holes are then grouped by equal key sums and the groups are numbered in
 * rising key order. Records move between passes as strings in parallel lists, a fixed number per
 * record, and each pass reads the lists written by the one before. Each group then gets a column
 * of rows at the table corner, and each hole gets a lettered label beside it, all drawn by command
 * sequences sent through acedCmd.
 */
using System;
using System.Collections.Generic;
using System.Resources;     //  ResourceManager
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;

using GrxCAD.ApplicationServices;
using GrxCAD.DatabaseServices;
using GrxCAD.EditorInput;
using GrxCAD.Geometry;
using GrxCAD.Runtime;

namespace selrenex
{
    public partial class CuttingPathPlugin:Form1
    {
        /// <summary>
        /// Runs as the NC-ANA command. All state is kept in locals, so nothing carries over between
        /// runs, and each run draws a fresh table and labels from the objects picked in that run.
        /// </summary>
        [GrxCAD.Runtime.CommandMethod("NC-ANA", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public static void CreateHoleTable() //NC-ANA コマンドを作成
        {


            // datax, datay and datad hold the x offset, y offset and radius of whichever record a
            // pass is reading at the moment. Passes reuse them, so their values only mean
            // something inside the loop that last set them.
            double datax = 0, datay = 0, datad = 0;
            // ss is first the type key being built for one circle, and is later reused for a
            // radius or a key read back from a list, depending on the pass.
            double ss = 0;
            // In each nested scan, s1 and s2 carry the x and y of the outer record and s4 and s5
            // those of the inner record. ss1 to ss5 hold the remaining fields, and their meaning
            // changes from pass to pass.
            double s1 = 0, s2 = 0, s3 = 0, s4 = 0, s5 = 0;
            double ss1 = 0;
            double ss2 = 0, ss3 = 0, ss4 = 0, ss5 = 0;
            double yy2 = 0;

            // n first becomes the x rank of a centre: one plus the number of centres with a
            // smaller x. It is then reused as the field counter of the six-field lists.
            int n = 0;
            // m and mm count fields of the outer and inner lists in a nested scan. In the second
            // pass mm instead counts strings from the start of waku5, so that each record can be
            // compared only with itself and later records.
            int m = 0, mm = 0;
            int k = 0;
            // c1 becomes the key rank of a centre: one plus the number of centres with a smaller
            // key sum, so equal sums share a rank.
            int c1 = 0;

            // groupNumber numbers the distinct key ranks 1, 2, 3 and so on, and ends one past the
            // last group used.
            int groupNumber = 0;
            // noteOffset moves each note line read from a key file 10 units further from the
            // header than the line before.
            int noteOffset = 0;
            // i4 counts the circles that share one centre during the first pass.
            int i4 = 0;
            // i7 counts the strings read from waku6 in the second pass. i8 counts matches there,
            // and is later reused to count the strings in waku33.
            int i7 = 0, i8 = 0;

            // Every variable from here to az except v1 is a per-group serial counter, one for each
            // group number from 1 to 52. The labelling chain, not the variable's name, decides
            // which letter each counter feeds. v1 holds the serial just issued, so it is 1 for the
            // first hole drawn in a group.
            int a1 = 0, b1 = 0, c2 = 0;
            int d1 = 0, d2 = 0, d3 = 0, e1 = 0;
            int f1 = 0, g1 = 0, h1 = 0;
            int j1 = 0, k1 = 0, l1 = 0, m1 = 0;
            int n1 = 0, o1 = 0, p1 = 0, q1 = 0;
            int r1 = 0, s00 = 0, t1 = 0, u1 = 0;
            int v1 = 0, w = 0, x = 0, y = 0;
            int z = 0, aa = 0, ab = 0, ac = 0;
            int ad = 0, ae = 0, af = 0, ag = 0;
            int ah = 0, ai = 0, aj = 0, ak = 0;
            int al = 0, am = 0, an = 0, ao = 0;
            int ap = 0, aq = 0, ar = 0, @as = 0;
            int at = 0, au = 0, av = 0, aw = 0;
            int ax = 0, ay = 0, az = 0;

            // Group letters in order: group 1 is A, group 26 is Z, group 27 is a and group 52 is
            // z.
            string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            // st holds the label of the current hole: a group letter followed by its serial, such
            // as B3 for the third hole of group 2.
            string st = "";

            Document doc = GrxCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            Editor ed = doc.Editor;
            // Records pass between stages as strings formatted to three decimals, with a fixed
            // number of strings per record. waku0 and waku hold four per circle, waku5 and waku6
            // five per circle, waku33 and waku34 four per centre, and waku1, waku3 and waku4 six
            // per centre. Each paired list is filled identically, so one copy can be scanned
            // inside a loop over the other.
            List<string> waku1 = new List<string>();
            List<string> waku0 = new List<string>();
            List<string> waku = new List<string>();
            List<string> waku3 = new List<string>();
            List<string> waku33 = new List<string>();
            List<string> waku34 = new List<string>();
            List<string> waku4 = new List<string>();
            List<string> waku5 = new List<string>();
            List<string> waku6 = new List<string>();
            ///--------------------------
            ///主要処理例外処理
            ///--------------------------

            //========期限設定========================
            DateTime dt = System.DateTime.Now;
            // The command body runs only when the current year and month fall in the window
            // hard-coded below. At any other time Ctimelimit stays 0, and only the message box at
            // the end is shown.
            int yearNow = dt.Year;
            int timeLimitMonth = dt.Month;
            int Ctimelimit = 0;
            //2025 NEW 対応
            if (yearNow == 2025)
            {
                if (timeLimitMonth == 1) { Ctimelimit = 1; }
                if (timeLimitMonth == 2) { Ctimelimit = 1; }
            }
            //=====================================

            if (Ctimelimit == 1)
            {
                // This block catches only GrxCAD.Runtime.Exception; other exception types leave
                // the command without the closing messages.
                try
                {
                    //ANAコマンド動作開始
                    ed.WriteMessage("\n穴加工の穴層別座標表作成プログラム");

                    // The picked point acts as the origin: every coordinate in the table is a hole
                    // centre minus this point.
                    PromptPointOptions poP = new PromptPointOptions("\n原点ポイント: ");
                    PromptPointResult pR = ed.GetPoint(poP);


                    if (pR.Status == PromptStatus.OK)
                    {

                        ed.WriteMessage(
                            "\nX{0, 0:F3}" +
                            "Y{1, 0:F3}" +
                            "Z{2, 0:F3}",
                            pR.Value.X, pR.Value.Y, pR.Value.Z);


                        // This buffer goes to acedCmd as one command sequence: OSNAP is set to
                        // none, then TEXT is placed at the origin with height 5, rotation 0 and
                        // the string O. With running object snaps off, the points later passed to
                        // commands are not pulled onto nearby geometry.
                        using (ResultBuffer acResBuf = new ResultBuffer())
                        {
                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "osnap"));
                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "none"));
                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(pR.Value.X, pR.Value.Y)));
                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 5));
                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "O"));
                            acedCmd(acResBuf.ResbufObject);
                        }
                    }
                    else
                    {
                        // Cancelling, or any status other than OK, ends the command here. Nothing
                        // has been drawn yet, and the closing messages are not shown.
                        ed.WriteMessage("\nステータス {0}", pR.Status);
                        return;
                    }
                    //== 表作成位置を指示

                    PromptPointOptions poP1 = new PromptPointOptions("\n表作成位置を指示: ");
                    // This point becomes the corner of the table, and every group column is laid
                    // out from it.
                    PromptPointResult pR1 = ed.GetPoint(poP1);
                    if (pR1.Status == PromptStatus.OK)
                    {

                        ed.WriteMessage(
                            "\nX{0, 0:F3}" +
                            "Y{1, 0:F3}" +
                            "Z{2, 0:F3}",
                            pR1.Value.X, pR1.Value.Y, pR1.Value.Z);

                    }
                    else
                    {
                        ed.WriteMessage("\nステータス {0}", pR1.Status);
                        return;
                    }
                    //==選択物から座標計算し座標格納

                    //--1. ﾌﾟﾛﾝﾌﾟﾄ出力

                    PromptSelectionResult selResult = ed.SelectImplied();
                    //--選択オブジェクトの取得
                    PromptSelectionOptions pSelOpts = new PromptSelectionOptions();
                    pSelOpts.MessageForAdding = "\n図形を選択: ";
                    // This result replaces the one from SelectImplied, so only objects picked at
                    // this prompt are processed. If the status is not OK, the Z prompt is still
                    // asked, and the command then ends with only the closing messages.
                    selResult = ed.GetSelection(pSelOpts);

                    //
                    //==ワーク厚み考慮==
                    PromptDoubleOptions zModeOptions = new PromptDoubleOptions("\nZ値を考慮<yes --1, No --2, 2D図面--3>:");
                    // The answer is used as a number. An answer of 1 adds each circle's centre Z
                    // to its key, and any other answer leaves Z out. Any value below 3 selects the
                    // layout with a key header and notes; 3 or more selects the plain coordinate
                    // layout.
                    PromptDoubleResult zModeResult = ed.GetDouble(zModeOptions);

                    if (zModeResult.Status == PromptStatus.OK)
                    {

                        ed.WriteMessage("\n結果は {0} です", zModeResult.Value);
                    }
                    else
                    {
                        // A cancelled Z prompt ends the command before the selection is read.
                        ed.WriteMessage("\nステータス {0}", zModeResult.Status);
                        return;
                    }


                    //--ﾌﾟﾛﾝﾌﾟﾄ出力ここまで

                    //--複数選択の場合はIDコレクションを取得
                    if (selResult.Status == PromptStatus.OK)
                    {
                        //--オブジェクト用のトランザクションを作成
                        Transaction acTrans = doc.TransactionManager.StartTransaction();
                        // The transaction is used only to open the selected objects for reading.
                        // It is committed once the circles have been read, before any list
                        // processing or drawing.
                        try
                        {
                            foreach (ObjectId acObjId in selResult.Value.GetObjectIds())
                            {
                                DBObject acEnt = acTrans.GetObject(acObjId, OpenMode.ForRead);
                                //-- 先頭の座標を取得               

                                Entity ent1 = (Entity)acEnt;
                                Point3dCollection strps = new Point3dCollection();
                                ent1.GetStretchPoints(strps);

                                // Only circles are recorded; any other selected entity is opened
                                // and disposed without effect.
                                Circle acCircle = acEnt as Circle;
                                if (acCircle != null)
                                {
                                    // Coordinates are stored relative to the origin and rounded to
                                    // three decimals by the format, so centres closer than the
                                    // rounding step compare equal later. For example, a centre x
                                    // of 110.0004 with an origin x of 10 is stored as 100.000.
                                    waku0.Add((acCircle.Center.X - pR.Value.X).ToString("0.000"));
                                    waku0.Add((acCircle.Center.Y - pR.Value.Y).ToString("0.000"));
                                    waku0.Add((acCircle.Radius).ToString("0.000"));
                                    waku.Add((acCircle.Center.X - pR.Value.X).ToString("0.000"));
                                    waku.Add((acCircle.Center.Y - pR.Value.Y).ToString("0.000"));
                                    waku.Add((acCircle.Radius).ToString("0.000"));
                                    // The type key starts at ten times the radius; a radius of 2.5
                                    // gives 25.
                                    ss = (acCircle.Radius) * 10;
                                    // Only an answer of 1 adds the centre Z; for example, radius
                                    // 2.5 at Z = -10 gives 25 - 10 = 15.
                                    if (zModeResult.Value == 1) ss = ss + acCircle.Center.Z;

                                    // Layer and linetype names add fixed amounts. Names are
                                    // compared exactly, so any other name, or the same name in
                                    // different letter case, adds nothing. Worked key: radius 2.5
                                    // on layer 1 with linetype Continuous and colour index 7 gives
                                    // 25 + 34 + 17 + 7 = 83.
                                    if (ent1.Layer.ToString() == "0") ss = ss + 17;
                                    if (ent1.Layer.ToString() == "1") ss = ss + 34;
                                    if (ent1.Layer.ToString() == "2") ss = ss + 51;
                                    if (ent1.Layer.ToString() == "CT") ss = ss + 68;
                                    if (ent1.Layer.ToString() == "KL") ss = ss + 85;
                                    if (ent1.Layer.ToString() == "MJ") ss = ss + 102;
                                    if (ent1.Layer.ToString() == "SP") ss = ss + 119;
                                    if (ent1.Layer.ToString() == "SL") ss = ss + 136;

                                    if (ent1.Linetype.ToString() == "CENTER") ss = ss + 11;
                                    if (ent1.Linetype.ToString() == "Continuous") ss = ss + 17;
                                    if (ent1.Linetype.ToString() == "HIDDEN") ss = ss + 19;
                                    if (ent1.Linetype.ToString() == "PHANTOM") ss = ss + 23;

                                    // The colour index is added unchanged, so two circles that
                                    // differ only in colour get keys that differ by the difference
                                    // of their indices.
                                    ss = ss + ent1.ColorIndex;
                                    ss1 = acCircle.Radius;
                                    waku0.Add(ss.ToString("0.000"));
                                    waku.Add(ss.ToString("0.000"));
                                }


                                acEnt.Dispose();
                            }

                            //文字列判定はダブルにすると判定ができないため文字列を変更
                            //--コミット
                            acTrans.Commit();


                            // First pass: for each circle record in waku0, every record in waku
                            // with the same rounded centre is found, its key is added into s3 and
                            // it is counted in i4. The circle itself is always among the matches,
                            // so i4 is at least 1. Example: two concentric circles at (10,5) with
                            // keys 60 and 80 both get s3 = 140 and i4 = 2.
                            m = 0;
                            foreach (string item in waku0)
                            {
                                m = m + 1;
                                if (m == 1) { s1 = double.Parse(item); }
                                if (m == 2) { s2 = double.Parse(item); }
                                if (m == 3) { ss1 = double.Parse(item); }
                                if (m == 4)
                                {

                                    ss2 = double.Parse(item);
                                    mm = 0; s3 = 0; i4 = 0;
                                    foreach (string item1 in waku)
                                    {
                                        mm = mm + 1;
                                        if (mm == 1) { s4 = double.Parse(item1); }
                                        if (mm == 2) { s5 = double.Parse(item1); }
                                        if (mm == 3) { ss3 = double.Parse(item1); }
                                        if (mm == 4)
                                        {
                                            ss4 = double.Parse(item1);

                                            // Records match only when both rounded coordinates are
                                            // equal; radius, layer and colour play no part here.
                                            if (s1 == s4 && s2 == s5)
                                            {
                                                s3 = s3 + ss4;
                                                i4 = i4 + 1;
                                            }
                                            mm = 0;
                                        }
                                        // This reset runs inside the inner loop but still takes
                                        // effect before the next outer string, so the outer field
                                        // counter restarts at 1 for the next record.
                                        m = 0;
                                    }
                                    // Each circle yields one five-field record: x, y, its own
                                    // radius, the key sum of its centre and the count of circles
                                    // there. Concentric circles therefore yield repeated records
                                    // that differ only in radius.
                                    waku5.Add(s1.ToString("0.000"));
                                    waku5.Add(s2.ToString("0.000"));
                                    waku5.Add(ss1.ToString("0.000"));
                                    waku5.Add(s3.ToString("0.000"));
                                    waku5.Add(i4.ToString("0.000"));

                                    waku6.Add(s1.ToString("0.000"));
                                    waku6.Add(s2.ToString("0.000"));
                                    waku6.Add(ss1.ToString("0.000"));
                                    waku6.Add(s3.ToString("0.000"));
                                    waku6.Add(i4.ToString("0.000"));
                                }
                            }

                            //--リスト用変数作成。

                            mm = 0;
                            m = 0;
                            foreach (string item2 in waku5)
                            {
                                m = m + 1;
                                mm = mm + 1;
                                if (m == 1) { s1 = double.Parse(item2); }
                                if (m == 2) { s2 = double.Parse(item2); }
                                if (m == 3) { ss1 = double.Parse(item2); }
                                if (m == 4) { ss2 = double.Parse(item2); }
                                if (m == 5)
                                {
                                    ss3 = double.Parse(item2);
                                    // datad starts at this record's radius and grows to the
                                    // largest radius among the matching records, so each centre is
                                    // represented by its outermost circle.
                                    k = 0; i7 = 0; datad = ss1;

                                    foreach (string item3 in waku6)
                                    {
                                        i7 = i7 + 1;
                                        k = k + 1;
                                        if (k == 1) { datax = double.Parse(item3); }
                                        if (k == 2) { datay = double.Parse(item3); }
                                        if (k == 3) { ss = double.Parse(item3); }
                                        if (k == 4) { ss4 = double.Parse(item3); }

                                        if (k == 5)
                                        {
                                            ss5 = double.Parse(item3);

                                            // A match also needs the same key sum, which every
                                            // circle at one centre shares after the first pass.
                                            if (mm <= i7 && s1 == datax && s2 == datay && ss2 == ss4)
                                            {
                                                i8 = i8 + 1;
                                                if (datad < ss) { datad = ss; }
                                                // ss3 here is the circle count from the first pass.
                                                // For the two concentric circles with radii 2 and 4,
                                                // the first record reaches i8 = 2 and is emitted
                                                // with radius 4. The second record compares only
                                                // with itself, reaches 1 and is skipped.
                                                if (i8 == ss3)
                                                {
                                                    waku33.Add(s1.ToString("0.000"));
                                                    waku33.Add(s2.ToString("0.000"));
                                                    waku33.Add(datad.ToString("0.000"));
                                                    waku33.Add(ss2.ToString("0.000"));
                                                    waku34.Add(s1.ToString("0.000"));
                                                    waku34.Add(s2.ToString("0.000"));
                                                    waku34.Add(datad.ToString("0.000"));
                                                    waku34.Add(ss2.ToString("0.000"));
                                                }
                                            }
                                            k = 0;
                                        }
                                    }
                                    // Clearing i8 here gives each outer record its own match
                                    // count.
                                    m = 0; i8 = 0;
                                }
                            }
                            // Third pass: each centre is ranked twice against all centres, giving
                            // an x rank in n and a key rank in c1. Ties share a rank, so ranks can
                            // skip values; for example, keys 83, 60 and 83 give key ranks 2, 1 and
                            // 2.
                            mm = 0;
                            m = 0;
                            i8 = 0;
                            foreach (string item4 in waku33)
                            {
                                m = m + 1;
                                i8 = i8 + 1;

                                if (m == 1) { s1 = double.Parse(item4); }
                                if (m == 2) { s2 = double.Parse(item4); }
                                if (m == 3) { ss1 = double.Parse(item4); }
                                if (m == 4)
                                {
                                    ss2 = double.Parse(item4);
                                    // c1++ starts the key rank at 1, and c1 is cleared after each
                                    // record so the next centre starts fresh.
                                    mm = 0; n = 1; c1++; yy2 = ss2;
                                    foreach (string item5 in waku34)
                                    {
                                        mm = mm + 1;
                                        if (mm == 1) { datax = double.Parse(item5); }
                                        if (mm == 2) { datay = double.Parse(item5); }
                                        if (mm == 3) { datad = double.Parse(item5); }
                                        if (mm == 4)
                                        {
                                            ss3 = double.Parse(item5);
                                            if (s1 > datax) { n = n + 1; }
                                            if (ss2 > ss3) { c1 = c1 + 1; }
                                            mm = 0;
                                        }
                                    }
                                    m = 0;
                                    // Each centre record gets six fields: x, y, largest radius,
                                    // key sum, x rank and key rank.
                                    waku1.Add(s1.ToString("0.000"));
                                    waku1.Add(s2.ToString("0.000"));
                                    waku1.Add(ss1.ToString("0.000"));
                                    waku1.Add(ss2.ToString("0.000"));
                                    waku1.Add(n.ToString("0.000"));
                                    waku1.Add(c1.ToString("0.000"));
                                    c1 = 0;
                                }
                            }

                            // n is cleared because the next loops use it as the six-field counter.
                            // Each record ends with n back at 0, so the counter stays aligned
                            // across repeated scans of the same list.
                            m = 1; groupNumber = 1; n = 0;
                            // i8 counts strings in waku33, four per centre, so the loop covers
                            // every possible key rank. groupNumber only advances when some centre has rank
                            // m, so group numbers come out consecutive from 1, in rising key
                            // order.
                            for (m = 1; m <= i8; m++)
                            {
                                // mm records whether the current rank m matched any centre, which
                                // decides whether a group number is used up.
                                mm = 0;
                                foreach (string item6 in waku1)
                                {
                                    n = n + 1;
                                    if (n == 1) { s1 = double.Parse(item6); }
                                    if (n == 2) { s2 = double.Parse(item6); }
                                    if (n == 3) { ss1 = double.Parse(item6); }
                                    if (n == 4) { ss2 = double.Parse(item6); }
                                    if (n == 5) { ss3 = double.Parse(item6); }
                                    if (n == 6)
                                    {
                                        ss4 = double.Parse(item6);
                                        // Records are taken rank by rank, so waku3 comes out in
                                        // key order, with the group number stored in place of the
                                        // key rank.
                                        if (m == ss4)
                                        {
                                            waku3.Add(s1.ToString("0.000"));
                                            waku3.Add(s2.ToString("0.000"));
                                            waku3.Add(ss1.ToString("0.000"));
                                            waku3.Add(ss2.ToString("0.000"));
                                            waku3.Add(ss3.ToString("0.000"));
                                            waku3.Add(groupNumber.ToString("0.000"));
                                            mm = 1;
                                        }
                                        n = 0;
                                    }
                                }
                                if (mm == 1) { groupNumber = groupNumber + 1; }
                            }

                            // Fourth pass: waku3 is reordered by the x rank in its fifth field,
                            // from smallest x upward, and centres with equal x stay in group
                            // order. Every x rank is at most the number of centres, so the bound
                            // i8 covers them all.
                            m = 1;
                            for (m = 1; m <= i8; m++)
                            {
                                foreach (string item7 in waku3)
                                {
                                    n = n + 1;
                                    if (n == 1) { datax = double.Parse(item7); }
                                    if (n == 2) { datay = double.Parse(item7); }
                                    if (n == 3) { datad = double.Parse(item7); }
                                    if (n == 4) { ss = double.Parse(item7); }
                                    if (n == 5) { ss3 = double.Parse(item7); }
                                    if (n == 6)
                                    {
                                        ss4 = double.Parse(item7);
                                        // ss3 here is the x rank, not a count as in the earlier
                                        // passes.
                                        if (m == ss3)
                                        {
                                            waku4.Add(datax.ToString("0.000"));
                                            waku4.Add(datay.ToString("0.000"));
                                            waku4.Add(datad.ToString("0.000"));
                                            waku4.Add(ss.ToString("0.000"));
                                            waku4.Add(ss3.ToString("0.000"));
                                            waku4.Add(ss4.ToString("0.000"));
                                        }
                                        n = 0;
                                    }
                                }
                            }

                            // groupNumber is now one above the last group number. Only 52 group letters
                            // exist, so more groups end the command before the table is drawn.
                            if (groupNumber - 1 > letters.Length)
                            {
                                ed.WriteMessage("\n穴の種類が52を超えています、中断します");
                                // Returning here leaves only the origin mark drawn, because
                                // drawing starts in the next loop.
                                return;
                            }
                            // Drawing pass: centres are taken from smallest x upward, and each
                            // gets a label made of its group letter and a serial counted within
                            // that group, so serials within a group rise with x. The first centre
                            // of each group also draws that group's column header.
                            foreach (string item8 in waku4)
                            {

                                n = n + 1;
                                if (n == 1) { datax = double.Parse(item8); }
                                if (n == 2) { datay = double.Parse(item8); }
                                if (n == 3) { datad = double.Parse(item8); }
                                if (n == 4) { ss = double.Parse(item8); }
                                if (n == 5) { ss3 = double.Parse(item8); }
                                if (n == 6)
                                {
                                    ss4 = double.Parse(item8);

                                    // Only valid for group numbers 1 to 52. Substring throws
                                    // outside that range; more than 52 groups were refused above.
                                    letters.Substring((int)(ss4 - 1), 1);
                                    // Each branch increments only its own group's counter.
                                    // Example: if the holes taken so far are in groups 2, 1 and 2,
                                    // they are labelled B1, A1 and B2.
                                    if (ss4 == 1) { a1 = a1 + 1; v1 = a1; st = "A" + v1.ToString(); }
                                    if (ss4 == 2) { b1 = b1 + 1; v1 = b1; st = "B" + v1.ToString(); }
                                    if (ss4 == 3) { c2 = c2 + 1; v1 = c2; st = "C" + v1.ToString(); }
                                    if (ss4 == 4) { d1 = d1 + 1; v1 = d1; st = "D" + v1.ToString(); }
                                    if (ss4 == 5) { d2 = d2 + 1; v1 = d2; st = "E" + v1.ToString(); }
                                    if (ss4 == 6) { d3 = d3 + 1; v1 = d3; st = "F" + v1.ToString(); }
                                    if (ss4 == 7) { e1 = e1 + 1; v1 = e1; st = "G" + v1.ToString(); }
                                    if (ss4 == 8) { f1 = f1 + 1; v1 = f1; st = "H" + v1.ToString(); }
                                    if (ss4 == 9) { g1 = g1 + 1; v1 = g1; st = "I" + v1.ToString(); }
                                    if (ss4 == 10) { h1 = h1 + 1; v1 = h1; st = "J" + v1.ToString(); }
                                    if (ss4 == 11) { j1 = j1 + 1; v1 = j1; st = "K" + v1.ToString(); }
                                    if (ss4 == 12) { k1 = k1 + 1; v1 = k1; st = "L" + v1.ToString(); }
                                    if (ss4 == 13) { l1 = l1 + 1; v1 = l1; st = "M" + v1.ToString(); }
                                    if (ss4 == 14) { m1 = m1 + 1; v1 = m1; st = "N" + v1.ToString(); }
                                    if (ss4 == 15) { n1 = n1 + 1; v1 = n1; st = "O" + v1.ToString(); }
                                    if (ss4 == 16) { o1 = o1 + 1; v1 = o1; st = "P" + v1.ToString(); }
                                    if (ss4 == 17) { p1 = p1 + 1; v1 = p1; st = "Q" + v1.ToString(); }
                                    if (ss4 == 18) { q1 = q1 + 1; v1 = q1; st = "R" + v1.ToString(); }
                                    if (ss4 == 19) { r1 = r1 + 1; v1 = r1; st = "S" + v1.ToString(); }
                                    if (ss4 == 20) { s00 = s00 + 1; v1 = s00; st = "T" + v1.ToString(); }
                                    if (ss4 == 21) { t1 = t1 + 1; v1 = t1; st = "U" + v1.ToString(); }
                                    if (ss4 == 22) { u1 = u1 + 1; v1 = u1; st = "V" + v1.ToString(); }
                                    if (ss4 == 23) { az = az + 1; v1 = az; st = "W" + v1.ToString(); }
                                    if (ss4 == 24) { w = w + 1; v1 = w; st = "X" + v1.ToString(); }
                                    if (ss4 == 25) { x = x + 1; v1 = x; st = "Y" + v1.ToString(); }
                                    if (ss4 == 26) { y = y + 1; v1 = y; st = "Z" + v1.ToString(); }

                                    if (ss4 == 27) { z = z + 1; v1 = z; st = "a" + v1.ToString(); }
                                    if (ss4 == 28) { aa = aa + 1; v1 = aa; st = "b" + v1.ToString(); }
                                    if (ss4 == 29) { ab = ab + 1; v1 = ab; st = "c" + v1.ToString(); }
                                    if (ss4 == 30) { ac = ac + 1; v1 = ac; st = "d" + v1.ToString(); }
                                    if (ss4 == 31) { ad = ad + 1; v1 = ad; st = "e" + v1.ToString(); }
                                    if (ss4 == 32) { ae = ae + 1; v1 = ae; st = "f" + v1.ToString(); }
                                    if (ss4 == 33) { af = af + 1; v1 = af; st = "g" + v1.ToString(); }
                                    if (ss4 == 34) { ag = ag + 1; v1 = ag; st = "h" + v1.ToString(); }
                                    if (ss4 == 35) { ah = ah + 1; v1 = ah; st = "i" + v1.ToString(); }
                                    if (ss4 == 36) { ai = ai + 1; v1 = ai; st = "j" + v1.ToString(); }
                                    if (ss4 == 37) { aj = aj + 1; v1 = aj; st = "k" + v1.ToString(); }
                                    if (ss4 == 38) { ak = ak + 1; v1 = ak; st = "l" + v1.ToString(); }
                                    if (ss4 == 39) { al = al + 1; v1 = al; st = "m" + v1.ToString(); }
                                    if (ss4 == 40) { am = am + 1; v1 = am; st = "n" + v1.ToString(); }
                                    if (ss4 == 41) { an = an + 1; v1 = an; st = "o" + v1.ToString(); }
                                    if (ss4 == 42) { ao = ao + 1; v1 = ao; st = "p" + v1.ToString(); }
                                    if (ss4 == 43) { ap = ap + 1; v1 = ap; st = "q" + v1.ToString(); }
                                    if (ss4 == 44) { aq = aq + 1; v1 = aq; st = "r" + v1.ToString(); }
                                    if (ss4 == 45) { ar = ar + 1; v1 = ar; st = "s" + v1.ToString(); }
                                    if (ss4 == 46) { @as = @as + 1; v1 = @as; st = "t" + v1.ToString(); }
                                    if (ss4 == 47) { at = at + 1; v1 = at; st = "u" + v1.ToString(); }
                                    if (ss4 == 48) { au = au + 1; v1 = au; st = "v" + v1.ToString(); }
                                    if (ss4 == 49) { av = av + 1; v1 = av; st = "w" + v1.ToString(); }
                                    if (ss4 == 50) { aw = aw + 1; v1 = aw; st = "x" + v1.ToString(); }
                                    if (ss4 == 51) { ax = ax + 1; v1 = ax; st = "y" + v1.ToString(); }
                                    if (ss4 == 52) { ay = ay + 1; v1 = ay; st = "z" + v1.ToString(); }


                                    // Each group gets its own column, whose base is
                                    // Polar2Points(table point, 0, (group - 1) * 120); for group 3
                                    // the distance is 240.
                                    Point2d p0 = Polar2Points(new Point2d(pR1.Value.X, pR1.Value.Y), 0, (ss4 - 1) * 120);

                                    // ptYHeader lies 40 from the column base with the same second
                                    // argument, and the Y heading is placed there.
                                    Point2d ptYHeader = Polar2Points(p0, 0, 40);

                                    // v1 is 1 only for the first hole of a group, so headers and
                                    // notes are drawn once per column.
                                    if (v1 == 1)
                                    {

                                        // p2, p6, p7 and p4 lie 50, 40, 30 and 20 from the column
                                        // base, 10 apart, and are used for the four fixed note
                                        // lines.
                                        Point2d p2 = Polar2Points(p0, 1.570795, 50);
                                        Point2d p6 = Polar2Points(p0, 1.570795, 40);
                                        Point2d p7 = Polar2Points(p0, 1.570795, 30);
                                        Point2d p4 = Polar2Points(p0, 1.570795, 20);

                                        using (ResultBuffer acResBuf = new ResultBuffer())
                                        {
                                            Point2d p8 = Polar2Points(p0, 0, 80);
                                            Point2d p9 = Polar2Points(p0, 3.14159, 31);

                                            // Below 3, the key sum is written right-justified at
                                            // the column base as the column title. This is the
                                            // same three-decimal string that names the note file
                                            // read below.
                                            if (zModeResult.Value < 3)
                                            {
                                                acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                acResBuf.Add(new TypedValue((int)LispDataType.Text, "j"));
                                                acResBuf.Add(new TypedValue((int)LispDataType.Text, "R"));
                                                acResBuf.Add(new TypedValue((int)LispDataType.Point2d, p0));
                                                acResBuf.Add(new TypedValue((int)LispDataType.Double, 4));
                                                acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));

                                                acResBuf.Add(new TypedValue((int)LispDataType.Text, ss.ToString("0.000")));
                                            }



                                            // The X and Y headings follow at the column base and
                                            // 40 further on, then a single line from p8 to p9. The
                                            // empty string ends the LINE command.
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, p0));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 4));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "     X"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, ptYHeader));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 4));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "     Y"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "line"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, p8));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, p9));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, ""));
                                            acedCmd(acResBuf.ResbufObject);
                                        }

                                        // Notes are read from the file in this folder whose name
                                        // is the key sum with three decimals; key 83, for example,
                                        // reads a file named 83.000.
                                        string filePath = "C:\\NC\\";

                                        if (zModeResult.Value < 3)
                                        {


                                            // If the file exists, each of its lines is drawn as
                                            // text prefixed by the group letter; otherwise the
                                            // four fixed lines in the else branch are drawn.
                                            if (File.Exists(filePath + ss.ToString("0.000")))
                                            {
                                                using (StreamReader sr = new StreamReader(filePath + ss.ToString("0.000")))
                                                {
                                                    noteOffset = 0;
                                                    string line;

                                                    while ((line = sr.ReadLine()) != null)
                                                    {
                                                        // Each line is placed 10 closer to the column base
                                                        // than the one before, starting at 50; the third
                                                        // line, for example, sits at distance 30.
                                                        p2 = Polar2Points(p0, 1.570795, 50 - noteOffset);

                                                        using (ResultBuffer acResBuf = new ResultBuffer())
                                                        {

                                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p2.X, p2.Y)));
                                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 5));
                                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));

                                                            // st[0] is the group letter alone, without the
                                                            // serial.
                                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, st[0] + line));
                                                            acedCmd(acResBuf.ResbufObject);
                                                        }
                                                        noteOffset = noteOffset + 10;
                                                    }
                                                }

                                            }
                                            else
                                            {

                                                using (ResultBuffer acResBuf = new ResultBuffer())
                                                {
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p2.X, p2.Y)));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Double, 5));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Text, st[0] + "/T1/Z-8."));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p6.X, p6.Y)));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Double, 5));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Text, st[0] + "/T10/Z-10."));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p7.X, p7.Y)));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Double, 5));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Text, st[0] + "/T20/Z-20."));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p4.X, p4.Y)));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Double, 5));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                                    acResBuf.Add(new TypedValue((int)LispDataType.Text, st[0] + "/T30/Z-30."));
                                                    acedCmd(acResBuf.ResbufObject);
                                                }
                                            }
                                        }
                                    }
                                    //==Frame作成

                                    p0 = Polar2Points(p0, 4.712384999999999, (v1 - 1) * 7);

                                    // p22 is the row's other edge, 7 further on. The points at 40
                                    // and 80 on both edges and the points 31 back from each edge
                                    // are the corners of the row's cell borders.
                                    Point2d p22 = Polar2Points(p0, 4.712384999999999, 7);
                                    Point2d p11 = Polar2Points(p0, 0, 40);
                                    Point2d p33 = Polar2Points(new Point2d(p22.X, p22.Y), 0, 40);
                                    Point2d p = Polar2Points(p0, 0, 80);
                                    Point2d p44 = Polar2Points(new Point2d(p22.X, p22.Y), 0, 80);
                                    Point2d p5 = Polar2Points(p0, 3.14159, 31);
                                    Point2d p55 = Polar2Points(new Point2d(p22.X, p22.Y), 3.14159, 31);
                                    // ptText is 15 back from p22 and then moved 0.7 further,
                                    // giving the start of the row text. ptXText and ptYText lie 50
                                    // and 90 beyond it, where the right-justified X and Y values
                                    // end.
                                    Point2d ptText = Polar2Points(new Point2d(p22.X, p22.Y), 3.14159, 15);

                                    ptText = Polar2Points(new Point2d(ptText.X, ptText.Y), 1.570795, 0.7);
                                    Point2d ptXText = Polar2Points(new Point2d(ptText.X, ptText.Y), 0, 50);
                                    Point2d ptYText = Polar2Points(new Point2d(ptText.X, ptText.Y), 0, 90);
                                    Point2d p44444 = Polar2Points(new Point2d(p33.X, p33.Y), 2.3561924999999997, 1);
                                    Point2d p444444 = Polar2Points(new Point2d(p44.X, p44.Y), 2.3561924999999997, 1);
                                    // ptHoleLabel starts at the hole's drawing position (stored
                                    // offset plus origin) and lies at a distance equal to the
                                    // largest radius, so the label sits on the outline of the
                                    // outermost circle.
                                    Point2d ptHoleLabel = Polar2Points(new Point2d(datax + pR.Value.X, datay + pR.Value.Y), 0.7853975, datad);
                                    using (ResultBuffer acResBuf = new ResultBuffer())
                                    {
                                        // One LINE run draws the path p5, p55, p44, p; two more
                                        // runs draw p22 to p0 and p33 to p11. Each run is ended
                                        // with an empty string.
                                        acResBuf.Add(new TypedValue((int)LispDataType.Text, "line"));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p5.X, p5.Y)));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p55.X, p55.Y)));

                                        acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p44.X, p44.Y)));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p.X, p.Y)));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Text, ""));

                                        acResBuf.Add(new TypedValue((int)LispDataType.Text, "line"));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p22.X, p22.Y)));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p0.X, p0.Y)));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Text, ""));

                                        acResBuf.Add(new TypedValue((int)LispDataType.Text, "line"));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p33.X, p33.Y)));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(p11.X, p11.Y)));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Text, ""));


                                        // Below 3, the row is one string with the label and both
                                        // coordinates padded with spaces. Otherwise the label and
                                        // the two right-justified values are separate texts, so
                                        // the values line up on their right ends.
                                        if (zModeResult.Value < 3)
                                        {
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ptText.X, ptText.Y)));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 3));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, st + "        " + datax.ToString("0.000") + "       " + datay.ToString("0.000")));



                                        }
                                        else
                                        {
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ptText.X, ptText.Y)));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 3));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, st));



                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "R"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ptXText.X, ptXText.Y)));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 3));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, datax.ToString("0.000")));

                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, "R"));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ptYText.X, ptYText.Y)));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 3));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                            acResBuf.Add(new TypedValue((int)LispDataType.Text, datay.ToString("0.000")));
                                        }
                                        // Every hole also gets its label at height 2.5 beside it
                                        // in the drawing, which ties the table row to its circle.
                                        acResBuf.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ptHoleLabel.X, ptHoleLabel.Y)));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Double, 2.5));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Double, 0));
                                        acResBuf.Add(new TypedValue((int)LispDataType.Text, st));

                                        // All of the row's commands run in one acedCmd call, in
                                        // the order they were added.
                                        acedCmd(acResBuf.ResbufObject);

                                    }



                                    // n is cleared so the next six strings start a new record.
                                    n = 0;
                                }
                            }
                        }
                        catch (GrxCAD.Runtime.Exception acErr)
                        {
                            //--エラーメッセージを出力
                            ed.WriteMessage(acErr.Message);
                            //--トランザクションを取消し
                            acTrans.Abort();
                        }
                        finally
                        {
                            // Dispose runs on every path out of the try, including the return
                            // after the 52-group check.
                            acTrans.Dispose();
                        }
                    }
                }

                catch (GrxCAD.Runtime.Exception acErr)
                    {
                        //--エラーメッセージを出力
                        ed.WriteMessage(acErr.Message);
                    }

                // The closing messages are printed after normal completion and after a caught
                // exception, but not after any of the early returns.
                ed.WriteMessage("\n"+"\x3000");
                ed.WriteMessage("\n" + "\x3000");
                ed.WriteMessage("\nNC-ANA");
                ed.WriteMessage("\n終了します");
                //プログラム正常終了時の説明文

         }
         else
          MessageBox.Show("体験期限が過ぎました", "体験版");

        }
     }
}
