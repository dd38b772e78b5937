/*
 * Builds the NC-ANA command, which reads the selected circles, sorts them into hole types and
 * draws a table of their coordinates with one column per type, labelling each hole in the drawing.
 * After a year-and-month gate and three prompts (origin, table position, Z mode), each circle
 * becomes a flat record of strings in a list. Each phase then parses one list with a field counter
 * and writes the next: sums per center, one record per center, X and code ranks, group numbers,
 * then left-to-right order. The last phase gives each hole a letter-and-serial label and sends
 * line and text command tokens through acedCmd, at points built with Polar2Points. Each list has a
 * copy so a nested loop can compare every record with all others. The scratch variables are shared
 * by all phases, so the resets at the start of each phase matter.
 */
using System;
using System.Collections.Generic;
using Itjp.Ijcad.DatabaseServices;
using Itjp.Ijcad.EditorInput;
using Itjp.Ijcad.Geometry;
using Itjp.Ijcad.Runtime;
using Itjp.Ijcad.ApplicationServices;

    using Application = Itjp.Ijcad.ApplicationServices.Core.Application;

namespace selrenex
{
    public partial class NcCommands : Form1
    {

        /// <summary>
        /// Registered as the NC-ANA command. UsePickSet makes a selection made before the command
        /// available to SelectImplied, and Redraw requests a redraw. All the work is done in this
        /// one static method, so every phase below shares the locals declared at its top.
        /// </summary>
        [CommandMethod("NC-ANA", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public static void CreateHoleTable()
        {
            // Combined hole code for one circle: radius times 10, plus Z in mode 1 only, plus a
            // layer offset, a linetype offset and the color index. Circles at one center later add
            // their codes together, and that sum is the "depth" that decides the hole type.
            double holeCode;
            // Scratch fields for one parsed record (pos*) and for the record it is compared with
            // (other*). Every phase parses its list into these again, so they carry nothing from
            // one phase to the next. maxRadius keeps the largest radius found while merging
            // circles at one center.
            double radius = 0.0, otherRadius = 0.0, maxRadius = 0.0, posX = 0.0, posY = 0.0, otherX = 0.0, otherY = 0.0;
            // depth holds a record's fourth field, first the hole code and later the code sum.
            // tally is used first as that sum, then as a rank or group number. holeCount and
            // otherCount hold how many circles share a center.
            double depth = 0.0, otherDepth = 0.0, tally = 0.0, holeCount = 0.0, otherCount = 0.0;

            // Counters reused with a different role in each phase. field and innerIndex are
            // 1-based positions inside the current record. count and innerCount are running string
            // indexes or ranks. matchCount is a match tally in one phase and a string count in the
            // next, and that count later bounds the rank loops.
            int count = 0, innerCount = 0, field = 0, innerIndex = 0, matchCount = 0;
            // One serial counter per group letter, A to Z here and a to z below. A group's counter
            // grows by one for each hole drawn in that group, so the n-th hole of group C gets
            // serial n.
            int countA = 0, countB = 0, countC = 0, countD = 0, countE = 0, countF = 0, countG = 0, countH = 0, countI = 0;
            int countJ = 0, countK = 0, countL = 0, countM = 0, countN = 0, countO = 0, countP = 0, countQ = 0, countR = 0;
            int countS = 0, countT = 0, countU = 0, countV = 0, countW = 0, countX = 0, countY = 0, countZ = 0;
            int countLowerA = 0, countLowerB = 0, countLowerC = 0, countLowerD = 0, countLowerE = 0, countLowerF = 0, countLowerG = 0;
            int countLowerH = 0, countLowerI = 0, countLowerJ = 0, countLowerK = 0, countLowerL = 0, countLowerM = 0, countLowerN = 0;
            int countLowerO = 0, countLowerP = 0, countLowerQ = 0, countLowerR = 0, countLowerS = 0, countLowerT = 0, countLowerU = 0;
            int countLowerV = 0, countLowerW = 0, countLowerX = 0, countLowerY = 0, countLowerZ = 0;
            // Serial of the current hole within its group, copied from that group's letter
            // counter. A value of 1 marks the first hole of the group, which also draws the column
            // header.
            int serial = 0;

            // Group n takes the n-th character of this string, so the table can label at most 52
            // groups.
            string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
            // Label of the current hole, a group letter followed by its serial, such as C2.
            // label[0] is reused as the bare letter at the start of note lines.
            string label = "";

            // Corner and divider points of the current table row, worked out again for each hole.
            // In the header step some of them are borrowed as positions for note lines above the
            // column.
            Point2d ptRow, ptRowBottom, ptMidTop, ptMidBottom, ptRightTop, ptRightBottom, ptLeftTop, ptLeftBottom;
            // Text anchors. ptText holds the label, or the whole row in modes below 3. ptXText and
            // ptYText hold the separate X and Y values in mode 3. ptHoleLabel sits beside the hole
            // itself, and ptYHeader holds the Y column heading.
            Point2d ptText, ptHoleLabel, ptXText, ptYText, ptYHeader;

            // The active drawing. Its editor handles every prompt and message, and its transaction
            // manager opens the selected objects.
            Document doc = Itjp.Ijcad.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            // Flat list of circle records, four strings each: X and Y relative to the origin, the
            // radius and the hole code, all written to three decimals.
            List<string> circleData = new List<string>();
            // Holds the same strings as circleData, so the grouping pass can scan every circle
            // while it loops over each one.
            List<string> circleDataCopy = new List<string>();
            // Five strings per circle: X, Y, its own radius, the code sum of all circles at that
            // center, and the number of such circles. The copy serves the nested scan in the next
            // phase.
            List<string> groupedData = new List<string>();
            List<string> groupedDataCopy = new List<string>();
            // Four strings per distinct center: X, Y, the largest radius there and the code sum.
            // From here on the code sum identifies the hole type.
            List<string> uniqueHoles = new List<string>();
            List<string> uniqueHolesCopy = new List<string>();
            // Six strings per center: X, Y, radius, code sum, X rank (1 is the smallest X) and
            // code rank (1 is the smallest code sum).
            List<string> rankedHoles = new List<string>();
            // The same six-field records as sortedHoles, reordered by X rank. Holes are labelled
            // and drawn in this order.
            List<string> orderedHoles = new List<string>();
            // Six strings per center in code-rank order: X, Y, radius, code sum, X rank, and a
            // consecutive group number that takes the place of the code rank.
            List<string> sortedHoles = new List<string>();


            //--体験範囲
            DateTime dt = DateTime.Now;
            // Usage gate. iRes2 starts at 0 and becomes 1 only when the current year and month
            // equal one of the two fixed pairs below. Any other month goes to the expiry message
            // box at the end.
            int iRes = dt.Year;
            int iRes1 = dt.Month;
            int iRes2 = 0;
            if (iRes == 2025 && iRes1 == 1 && iRes2 == 0)
            {
                iRes2 = 1;
            }
            if (iRes == 2025 && iRes1 == 2 && iRes2 == 0)
            {
                iRes2 = 1;
            }

            // Everything from the prompts to the drawn table runs only inside this gate.
            if (iRes2 == 1)
            {
                //--体験範囲
                try
                {
                    ed.WriteMessage("\n穴加工の穴層別座標表作成プログラム");
                    PromptPointOptions ptOpts2 = new PromptPointOptions("\n原点ポイント: ");
                    // The origin point. Cancelling, or any status other than OK, ends the command
                    // before anything is drawn. Every hole coordinate in the table is measured
                    // from this point.
                    PromptPointResult ptRes = ed.GetPoint(ptOpts2);
                    if (ptRes.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", ptRes.Status);
                        return;
                    }
                    else
                    {
                        // Echoes the picked origin with three decimals for X, Y and Z.
                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", ptRes.Value.X, ptRes.Value.Y, ptRes.Value.Z);
                        // Command tokens for acedCmd. OSNAP is set to none, so later point tokens
                        // are not pulled to snap points. Then a TEXT of height 5, rotation 0 and
                        // content O is placed at the origin to mark it in the drawing.
                        using (ResultBuffer arg = new ResultBuffer())
                        {
                            arg.Add(new TypedValue((int)LispDataType.Text, "osnap"));
                            arg.Add(new TypedValue((int)LispDataType.Text, "none"));
                            arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                            arg.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(ptRes.Value.X, ptRes.Value.Y)));
                            arg.Add(new TypedValue((int)LispDataType.Double, 5));
                            arg.Add(new TypedValue((int)LispDataType.Double, 0));
                            arg.Add(new TypedValue((int)LispDataType.Text, "O"));
                            acedCmd(arg.ResbufObject);
                        }
                    }
                    PromptPointOptions tablePointOptions = new PromptPointOptions("\n表作成位置を指示: ");
                    // Reference point of the table. Group columns start here and step right, and
                    // rows step down from it. Cancelling ends the command.
                    PromptPointResult tablePointResult = ed.GetPoint(tablePointOptions);
                    if (tablePointResult.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", tablePointResult.Status);
                        return;
                    }
                    else
                    {
                        ed.WriteMessage("\nX{0, 0:F3}Y{1, 0:F3}Z{2, 0:F3}", tablePointResult.Value.X, tablePointResult.Value.Y, tablePointResult.Value.Z);
                    }
                    // SelectImplied reads any selection made before the command. GetSelection then
                    // prompts for objects, and selResult holds the prompted selection from then
                    // on.
                    PromptSelectionResult selResult = ed.SelectImplied();
                    PromptSelectionOptions option = new PromptSelectionOptions();
                    option.MessageForAdding = "\n図形を選択: ";
                    selResult = ed.GetSelection(option);

                    // Mode value. 1 adds each circle's Z to its code, so holes that differ only in
                    // Z become separate types; any other value ignores Z. Below 3, the table gets
                    // the code heading, note lines and one combined text per row. At 3 or more,
                    // label, X and Y are separate texts with no heading or notes. GetDouble
                    // accepts any number, so 0 behaves like 2.
                    PromptDoubleOptions ptDblOpts = new PromptDoubleOptions("\nZ値を考慮<yes --1, No --2, 2D図面--3>:");
                    PromptDoubleResult ptDblRes = ed.GetDouble(ptDblOpts);
                    if (ptDblRes.Status != PromptStatus.OK)
                    {
                        ed.WriteMessage("\nステータス {0}", ptDblRes.Status);
                        return;
                    }
                    else
                    {
                        ed.WriteMessage("\n結果は {0} です", ptDblRes.Value);
                    }
                    // If the prompt status is OK, objects were selected
                    if ((selResult.Status == PromptStatus.OK))
                    {
                        // Used only to read the selected objects. The table is drawn afterwards
                        // through command tokens, not through this transaction.
                        Transaction objTrans = doc.TransactionManager.StartTransaction();
                        try
                        {
                            ObjectId[] SelectedObj = selResult.Value.GetObjectIds();

                            // Step through the objects in the selection set
                            foreach (ObjectId objId in SelectedObj)
                            {
                                // Open the selected object for read
                                DBObject obj = objTrans.GetObject(objId, OpenMode.ForRead);

                                //半径計算・・・データ変換
                                Entity ent = (Entity)obj;
                                Point3dCollection entpt = new Point3dCollection();
                                ent.GetStretchPoints(entpt);
                                // Only circles produce records. Other selected objects are opened
                                // and disposed with no further effect.
                                Circle cir = obj as Circle;
                                if (cir != null)
                                {
                                    // Coordinates are stored relative to the origin and rounded to
                                    // three decimals as text. In later phases, two centers count
                                    // as the same when they agree to three decimals after being
                                    // parsed back.
                                    circleData.Add((cir.Center.X - ptRes.Value.X).ToString("0.000"));
                                    circleData.Add((cir.Center.Y - ptRes.Value.Y).ToString("0.000"));
                                    circleData.Add((cir.Radius).ToString("0.000"));

                                    // The same values go into the copy, which keeps both lists
                                    // aligned string for string.
                                    circleDataCopy.Add((cir.Center.X - ptRes.Value.X).ToString("0.000"));
                                    circleDataCopy.Add((cir.Center.Y - ptRes.Value.Y).ToString("0.000"));
                                    circleDataCopy.Add((cir.Radius).ToString("0.000"));

                                    // Example in mode 2: radius 5 on layer 1, linetype Continuous,
                                    // color index 3 gives 50 + 34 + 17 + 3 = 104. A layer or
                                    // linetype not listed below adds nothing. The name comparisons
                                    // are exact, so case must match.
                                    holeCode = cir.Radius * 10;
                                    if (ptDblRes.Value == 1)
                                    {
                                        // Z is added unchanged, so in mode 1 a circle at Z 2 gets
                                        // a code 2 higher than an otherwise equal circle at Z 0,
                                        // and the two become different types.
                                        holeCode = holeCode + cir.Center.Z;
                                    }
                                    // Layer offsets go up in steps of 17, from 17 for layer 0 to
                                    // 136 for layer SL. At most one of them applies, since an
                                    // entity has one layer name.
                                    if (ent.Layer.ToString() == "0") { holeCode = holeCode + 17; }
                                    if (ent.Layer.ToString() == "1") { holeCode = holeCode + 34; }
                                    if (ent.Layer.ToString() == "2") { holeCode = holeCode + 51; }
                                    if (ent.Layer.ToString() == "CT") { holeCode = holeCode + 68; }
                                    if (ent.Layer.ToString() == "KL") { holeCode = holeCode + 85; }
                                    if (ent.Layer.ToString() == "MJ") { holeCode = holeCode + 102; }
                                    if (ent.Layer.ToString() == "SP") { holeCode = holeCode + 119; }
                                    if (ent.Layer.ToString() == "SL") { holeCode = holeCode + 136; }

                                    // Linetype offsets: CENTER 11, Continuous 17, HIDDEN 19,
                                    // PHANTOM 23. Linetype reads the entity's own setting, so a
                                    // circle set to ByLayer matches none of these and adds
                                    // nothing.
                                    if (ent.Linetype.ToString() == "CENTER") { holeCode = holeCode + 11; }
                                    if (ent.Linetype.ToString() == "Continuous") { holeCode = holeCode + 17; }
                                    if (ent.Linetype.ToString() == "HIDDEN") { holeCode = holeCode + 19; }
                                    if (ent.Linetype.ToString() == "PHANTOM") { holeCode = holeCode + 23; }
                                    // The color index is added unchanged, so a ByLayer color,
                                    // which reports 256, adds 256 to the code.
                                    holeCode = holeCode + ent.ColorIndex;  // 色からを穴深さ情報
                                    radius = cir.Radius;

                                    // The code becomes the fourth string and completes the circle
                                    // record.
                                    circleData.Add(holeCode.ToString("0.000"));
                                    circleDataCopy.Add(holeCode.ToString("0.000"));
                                }
                                // Each object is disposed once it has been read, since the records
                                // hold only the values formatted from it.
                                obj.Dispose();
                            }
                            // Committed as soon as reading ends. Every phase after this works only
                            // on the string lists.
                            objTrans.Commit();

                            // Phase 2 merges circles that share a center. For each circle it scans
                            // all circles, itself included, adds up the codes of those with the
                            // same center and counts them. field goes up by one per string, and
                            // the work happens on the fourth string, which completes a record.
                            field = 0;
                            foreach (string strs in circleData)
                            {
                                field = field + 1;
                                if (field == 1)
                                {
                                    posX = double.Parse(strs);
                                }
                                if (field == 2)
                                {
                                    posY = double.Parse(strs);
                                }
                                if (field == 3)
                                {
                                    radius = double.Parse(strs);
                                }
                                if (field == 4)
                                {
                                    depth = double.Parse(strs);
                                    // The inner state restarts for each outer circle, so the sum
                                    // and count cover exactly the circles at this center.
                                    innerIndex = 0;
                                    tally = 0;
                                    count = 0;
                                    foreach (string strt in circleDataCopy)
                                    {
                                        innerIndex = innerIndex + 1;
                                        if (innerIndex == 1)
                                        {
                                            otherX = double.Parse(strt);
                                        }
                                        if (innerIndex == 2)
                                        {
                                            otherY = double.Parse(strt);
                                        }
                                        if (innerIndex == 3)
                                        {
                                            otherRadius = double.Parse(strt);
                                        }
                                        if (innerIndex == 4)
                                        {
                                            otherDepth = double.Parse(strt);
                                            // Exact equality of the parsed three-decimal values.
                                            // The outer circle always matches itself, so count is
                                            // at least 1.
                                            if ((posX == otherX) && (posY == otherY))
                                            {
                                                tally = tally + otherDepth;
                                                count = count + 1;
                                            }
                                            // innerIndex goes back to 0 after every fourth string,
                                            // which keeps the scan aligned with the copy's
                                            // records.
                                            innerIndex = 0;
                                        }
                                        // Reset inside the scan so that the outer counter is back
                                        // at 0 when the next outer string arrives.
                                        field = 0;
                                    }
                                    // Example: circles with codes 104 and 60 at (10,20) produce
                                    // two records, each holding 10, 20, its own radius, 164 and 2.
                                    // A circle alone at its center keeps its own code with a count
                                    // of 1.
                                    groupedData.Add(posX.ToString("0.000"));
                                    groupedData.Add(posY.ToString("0.000"));
                                    groupedData.Add(radius.ToString("0.000"));
                                    groupedData.Add(tally.ToString("0.000"));
                                    groupedData.Add(count.ToString("0.000"));
                                    groupedDataCopy.Add(posX.ToString("0.000"));
                                    groupedDataCopy.Add(posY.ToString("0.000"));
                                    groupedDataCopy.Add(radius.ToString("0.000"));
                                    groupedDataCopy.Add(tally.ToString("0.000"));
                                    groupedDataCopy.Add(count.ToString("0.000"));
                                }
                            }
                            // Phase 3 keeps one record per center. Each record counts the matching
                            // records from itself onward. Only a record that sees all holeCount
                            // circles of its center is emitted, which is the first of them, and it
                            // carries the largest radius found.
                            count = 0;
                            field = 0;
                            foreach (string strs in groupedData)   // 深さ且つXｙ表値　穴数
                            {
                                field = field + 1;
                                // count is the 1-based index of the current string in groupedData,
                                // so at field 5 it is the index of this record's last string.
                                count = count + 1;
                                if (field == 1)
                                {
                                    posX = double.Parse(strs);
                                }
                                if (field == 2)
                                {
                                    posY = double.Parse(strs);
                                }
                                if (field == 3)
                                {
                                    radius = double.Parse(strs);
                                }
                                if (field == 4)
                                {
                                    depth = double.Parse(strs);
                                }
                                // The fifth string completes a grouped record, and the scan over
                                // the copy runs here.
                                if (field == 5)
                                {
                                    holeCount = double.Parse(strs);
                                    innerIndex = 0;
                                    innerCount = 0;
                                    // The maximum starts at this record's own radius, and only
                                    // later records at the same center can raise it.
                                    maxRadius = radius;
                                    foreach (string strt in groupedDataCopy)
                                    {
                                        // innerCount is the index of the current string in the
                                        // copy, so it can be compared with count.
                                        innerCount = innerCount + 1;
                                        innerIndex = innerIndex + 1;
                                        if (innerIndex == 1)
                                        {
                                            otherX = double.Parse(strt);
                                        }
                                        if (innerIndex == 2)
                                        {
                                            otherY = double.Parse(strt);
                                        }
                                        if (innerIndex == 3)
                                        {
                                            otherRadius = double.Parse(strt);
                                        }
                                        if (innerIndex == 4)
                                        {
                                            otherDepth = double.Parse(strt);
                                        }
                                        if (innerIndex == 5)
                                        {
                                            otherCount = double.Parse(strt);
                                            // Earlier records are skipped because their
                                            // last-string index is below count. The record itself
                                            // passes, since the two indexes are equal.
                                            if (count <= innerCount)
                                            {
                                                // Same center and same code sum. Records at one
                                                // center always carry the same sum, so the center
                                                // alone decides the match.
                                                if (posX == otherX && posY == otherY && depth == otherDepth)
                                                {
                                                    matchCount = matchCount + 1;
                                                    if (maxRadius < otherRadius) { maxRadius = otherRadius; }
                                                    // Example with two circles at one center, so
                                                    // holeCount is 2: the first record sees itself and
                                                    // the second, reaches 2 and is emitted. The second
                                                    // sees only itself, reaches 1 and is dropped.
                                                    if (matchCount == holeCount)
                                                    {
                                                        uniqueHoles.Add(posX.ToString("0.000"));
                                                        uniqueHoles.Add(posY.ToString("0.000"));
                                                        uniqueHoles.Add(maxRadius.ToString("0.000"));
                                                        uniqueHoles.Add(depth.ToString("0.000"));
                                                        uniqueHolesCopy.Add(posX.ToString("0.000"));
                                                        uniqueHolesCopy.Add(posY.ToString("0.000"));
                                                        uniqueHolesCopy.Add(maxRadius.ToString("0.000"));
                                                        uniqueHolesCopy.Add(depth.ToString("0.000"));
                                                    }
                                                }
                                            }
                                            innerIndex = 0;
                                        }
                                    }
                                    field = 0;
                                    // matchCount restarts for the next record.
                                    matchCount = 0;
                                }
                            }
                            // Phase 4 ranks each center against all centers twice, by X and by
                            // code sum. Rank 1 goes to the smallest value, and equal values share
                            // a rank.
                            count = 0;
                            field = 0;
                            matchCount = 0;
                            //5つデータ情報　6つデータ情報　を付け加える
                            foreach (string strs in uniqueHoles)
                            {
                                field = field + 1;
                                // matchCount counts every string, so it ends at four times the
                                // number of centers. The next two phases use it as the upper bound
                                // of their rank loops. That bound is high enough, since no rank
                                // can exceed the number of centers.
                                matchCount = matchCount + 1;
                                if (field == 1)
                                {
                                    posX = double.Parse(strs);
                                }
                                if (field == 2)
                                {
                                    posY = double.Parse(strs);
                                }
                                if (field == 3)
                                {
                                    radius = double.Parse(strs);
                                }
                                if (field == 4)
                                {
                                    depth = double.Parse(strs);
                                    innerIndex = 0;
                                    // The X rank starts at 1 and gains one for each center with a
                                    // smaller X. A center never counts itself, since its X is not
                                    // smaller than its own.
                                    innerCount = 1;
                                    // count was left at 0 after the previous record, so the code
                                    // rank also starts at 1.
                                    count = count + 1;
                                    foreach (string strt in uniqueHolesCopy)
                                    {
                                        innerIndex = innerIndex + 1;
                                        if (innerIndex == 1)
                                        {
                                            otherX = double.Parse(strt);
                                        }
                                        if (innerIndex == 2)
                                        {
                                            otherY = double.Parse(strt);
                                        }
                                        if (innerIndex == 3)
                                        {
                                            otherRadius = double.Parse(strt);
                                        }
                                        if (innerIndex == 4)
                                        {
                                            otherDepth = double.Parse(strt);
                                            if (posX > otherX) { innerCount = innerCount + 1; }
                                            // Example: code sums 60, 60 and 104 give code ranks 1,
                                            // 1 and 3. X values 5, 30 and 30 give X ranks 1, 2 and
                                            // 2.
                                            if (depth > otherDepth) { count = count + 1; }
                                            innerIndex = 0;
                                        }
                                    }
                                    field = 0;
                                    // The two ranks follow the four original fields as the fifth
                                    // and sixth strings.
                                    rankedHoles.Add(posX.ToString("0.000"));
                                    rankedHoles.Add(posY.ToString("0.000"));
                                    rankedHoles.Add(radius.ToString("0.000"));
                                    rankedHoles.Add(depth.ToString("0.000"));
                                    rankedHoles.Add(innerCount.ToString("0.000"));
                                    rankedHoles.Add(count.ToString("0.000"));
                                    // Cleared so that the next record's code rank starts from 1
                                    // again.
                                    count = 0;
                                }
                            }

                            // Phase 5 turns code ranks into consecutive group numbers. Ranks are
                            // tried in ascending order, and records with the rank being tried are
                            // copied with the current group number. The group number moves on only
                            // when a rank was found, so the result is ordered by group.
                            innerIndex = 1;
                            for (count = 1; count <= matchCount; count++)
                            {
                                // innerCount flags whether the rank being tried matched any record
                                // in this pass.
                                innerCount = 0;
                                foreach (string strs in rankedHoles)
                                {
                                    field = field + 1;
                                    if (field == 1)
                                    {
                                        posX = double.Parse(strs);
                                    }
                                    if (field == 2)
                                    {
                                        posY = double.Parse(strs);
                                    }
                                    if (field == 3)
                                    {
                                        radius = double.Parse(strs);
                                    }
                                    if (field == 4)
                                    {
                                        depth = double.Parse(strs);
                                    }
                                    if (field == 5)
                                    {
                                        otherDepth = double.Parse(strs);
                                    }
                                    if (field == 6)
                                    {
                                        tally = double.Parse(strs);
                                        // tally holds the code rank from the sixth string, and
                                        // records with the rank being tried receive the current
                                        // group number.
                                        if (count == tally)
                                        {
                                            sortedHoles.Add(posX.ToString("0.000"));
                                            sortedHoles.Add(posY.ToString("0.000"));
                                            sortedHoles.Add(radius.ToString("0.000"));
                                            sortedHoles.Add(depth.ToString("0.000"));
                                            sortedHoles.Add(otherDepth.ToString("0.000"));
                                            // The group number takes the place of the code rank in
                                            // the sixth string.
                                            sortedHoles.Add(innerIndex.ToString("0.000"));
                                            innerCount = 1;
                                        }
                                        field = 0;
                                    }
                                }
                                // With ranks 1, 1 and 3 from the example, the groups become 1, 1
                                // and 2. Rank 2 finds nothing, so innerIndex stays at 2 for rank
                                // 3.
                                if (innerCount == 1)
                                {
                                    innerIndex = innerIndex + 1;
                                }
                            }

                            // Phase 6 reorders the grouped records by X rank, left to right.
                            // Records that share an X rank keep their group order, and the group
                            // number stays in the sixth string.
                            for (count = 1; count <= matchCount; count++)
                            {
                                foreach (string strs in sortedHoles)
                                {
                                    field = field + 1;
                                    if (field == 1)
                                    {
                                        posX = double.Parse(strs);
                                    }
                                    if (field == 2)
                                    {
                                        posY = double.Parse(strs);
                                    }
                                    if (field == 3)
                                    {
                                        radius = double.Parse(strs);
                                    }
                                    if (field == 4)
                                    {
                                        depth = double.Parse(strs);
                                    }
                                    if (field == 5)
                                    {
                                        otherDepth = double.Parse(strs);
                                    }
                                    if (field == 6)
                                    {
                                        tally = double.Parse(strs);
                                        // At this point otherDepth holds the fifth string, which
                                        // is the X rank.
                                        if (count == otherDepth)
                                        {
                                            orderedHoles.Add(posX.ToString("0.000"));
                                            orderedHoles.Add(posY.ToString("0.000"));
                                            orderedHoles.Add(radius.ToString("0.000"));
                                            orderedHoles.Add(depth.ToString("0.000"));
                                            orderedHoles.Add(otherDepth.ToString("0.000"));
                                            orderedHoles.Add(tally.ToString("0.000"));
                                        }
                                        field = 0;
                                    }
                                }
                            }

                            // innerIndex is now one above the last group number. Only 52 group
                            // letters exist, so more groups end the command before the table is
                            // drawn.
                            if (innerIndex - 1 > letters.Length)
                            {
                                ed.WriteMessage("\n穴の種類が52を超えています、中断します");
                                return;
                            }
                            // Phase 7 draws one table row per hole, in X order, inside its group's
                            // column. The first hole of each group also draws the column header
                            // and notes.
                            foreach (string strs in orderedHoles)
                            {
                                field = field + 1;
                                if (field == 1)
                                {
                                    posX = double.Parse(strs);
                                }
                                if (field == 2)
                                {
                                    posY = double.Parse(strs);
                                }
                                if (field == 3)
                                {
                                    radius = double.Parse(strs);
                                }
                                if (field == 4)
                                {
                                    depth = double.Parse(strs);
                                }
                                if (field == 5)
                                {
                                    otherDepth = double.Parse(strs);
                                }
                                if (field == 6)
                                {
                                    // The sixth string is the group number, which chooses both the
                                    // letter and the column below.
                                    tally = double.Parse(strs);
                                    // Group n maps to the n-th character of letters, so up to 52
                                    // groups (A to Z, then a to z) are labelled. More groups were
                                    // refused above.
                                    string groupLetter = letters.Substring((int)tally - 1, 1);

                                    // Each branch bumps one group's counter and builds the label
                                    // from the letter and the new count. Example: the third hole
                                    // met in group 2 gets serial 3 and label B3. Group numbers run
                                    // from 1 to 52 here, so exactly one branch applies.
                                    if (tally == 1)
                                    {
                                        countA = countA + 1;
                                        serial = countA;
                                        label = "A" + serial.ToString();
                                    }
                                    if (tally == 2)
                                    {
                                        countB = countB + 1;
                                        serial = countB;
                                        label = "B" + serial.ToString();
                                    }
                                    if (tally == 3)
                                    {
                                        countC = countC + 1;
                                        serial = countC;
                                        label = "C" + serial.ToString();
                                    }
                                    if (tally == 4)
                                    {
                                        countD = countD + 1;
                                        serial = countD;
                                        label = "D" + serial.ToString();
                                    }
                                    if (tally == 5)
                                    {
                                        countE = countE + 1;
                                        serial = countE;
                                        label = "E" + serial.ToString();
                                    }
                                    if (tally == 6)
                                    {
                                        countF = countF + 1;
                                        serial = countF;
                                        label = "F" + serial.ToString();
                                    }
                                    if (tally == 7)
                                    {
                                        countG = countG + 1;
                                        serial = countG;
                                        label = "G" + serial.ToString();
                                    }
                                    if (tally == 8)
                                    {
                                        countH = countH + 1;
                                        serial = countH;
                                        label = "H" + serial.ToString();
                                    }
                                    if (tally == 9)
                                    {
                                        countI = countI + 1;
                                        serial = countI;
                                        label = "I" + serial.ToString();
                                    }

                                    if (tally == 10)
                                    {
                                        countJ = countJ + 1;
                                        serial = countJ;
                                        label = "J" + serial.ToString();
                                    }
                                    if (tally == 11)
                                    {
                                        countK = countK + 1;
                                        serial = countK;
                                        label = "K" + serial.ToString();
                                    }
                                    if (tally == 12)
                                    {
                                        countL = countL + 1;
                                        serial = countL;
                                        label = "L" + serial.ToString();
                                    }
                                    if (tally == 13)
                                    {
                                        countM = countM + 1;
                                        serial = countM;
                                        label = "M" + serial.ToString();
                                    }
                                    if (tally == 14)
                                    {
                                        countN = countN + 1;
                                        serial = countN;
                                        label = "N" + serial.ToString();
                                    }
                                    if (tally == 15)
                                    {
                                        countO = countO + 1;
                                        serial = countO;
                                        label = "O" + serial.ToString();
                                    }

                                    if (tally == 16)
                                    {
                                        countP = countP + 1;
                                        serial = countP;
                                        label = "P" + serial.ToString();
                                    }
                                    if (tally == 17)
                                    {
                                        countQ = countQ + 1;
                                        serial = countQ;
                                        label = "Q" + serial.ToString();
                                    }
                                    if (tally == 18)
                                    {
                                        countR = countR + 1;
                                        serial = countR;
                                        label = "R" + serial.ToString();
                                    }
                                    if (tally == 19)
                                    {
                                        countS = countS + 1;
                                        serial = countS;
                                        label = "S" + serial.ToString();
                                    }
                                    if (tally == 20)
                                    {
                                        countT = countT + 1;
                                        serial = countT;
                                        label = "T" + serial.ToString();
                                    }

                                    if (tally == 21)
                                    {
                                        countU = countU + 1;
                                        serial = countU;
                                        label = "U" + serial.ToString();
                                    }
                                    if (tally == 22)
                                    {
                                        countV = countV + 1;
                                        serial = countV;
                                        label = "V" + serial.ToString();
                                    }
                                    if (tally == 23)
                                    {
                                        countW = countW + 1;
                                        serial = countW;
                                        label = "W" + serial.ToString();
                                    }
                                    if (tally == 24)
                                    {
                                        countX = countX + 1;
                                        serial = countX;
                                        label = "X" + serial.ToString();
                                    }
                                    if (tally == 25)
                                    {
                                        countY = countY + 1;
                                        serial = countY;
                                        label = "Y" + serial.ToString();
                                    }
                                    if (tally == 26)
                                    {
                                        countZ = countZ + 1;
                                        serial = countZ;
                                        label = "Z" + serial.ToString();
                                    }

                                    // Groups 27 to 52 use lower-case letters, each with its own
                                    // counter.
                                    if (tally == 27)
                                    {
                                        countLowerA = countLowerA + 1;
                                        serial = countLowerA;
                                        label = "a" + serial.ToString();
                                    }
                                    if (tally == 28)
                                    {
                                        countLowerB = countLowerB + 1;
                                        serial = countLowerB;
                                        label = "b" + serial.ToString();
                                    }
                                    if (tally == 29)
                                    {
                                        countLowerC = countLowerC + 1;
                                        serial = countLowerC;
                                        label = "c" + serial.ToString();
                                    }
                                    if (tally == 30)
                                    {
                                        countLowerD = countLowerD + 1;
                                        serial = countLowerD;
                                        label = "d" + serial.ToString();
                                    }
                                    if (tally == 31)
                                    {
                                        countLowerE = countLowerE + 1;
                                        serial = countLowerE;
                                        label = "e" + serial.ToString();
                                    }

                                    if (tally == 32)
                                    {
                                        countLowerF = countLowerF + 1;
                                        serial = countLowerF;
                                        label = "f" + serial.ToString();
                                    }
                                    if (tally == 33)
                                    {
                                        countLowerG = countLowerG + 1;
                                        serial = countLowerG;
                                        label = "g" + serial.ToString();
                                    }
                                    if (tally == 34)
                                    {
                                        countLowerH = countLowerH + 1;
                                        serial = countLowerH;
                                        label = "h" + serial.ToString();
                                    }
                                    if (tally == 35)
                                    {
                                        countLowerI = countLowerI + 1;
                                        serial = countLowerI;
                                        label = "i" + serial.ToString();
                                    }
                                    if (tally == 36)
                                    {
                                        countLowerJ = countLowerJ + 1;
                                        serial = countLowerJ;
                                        label = "j" + serial.ToString();
                                    }

                                    if (tally == 37)
                                    {
                                        countLowerK = countLowerK + 1;
                                        serial = countLowerK;
                                        label = "k" + serial.ToString();
                                    }
                                    if (tally == 38)
                                    {
                                        countLowerL = countLowerL + 1;
                                        serial = countLowerL;
                                        label = "l" + serial.ToString();
                                    }
                                    if (tally == 39)
                                    {
                                        countLowerM = countLowerM + 1;
                                        serial = countLowerM;
                                        label = "m" + serial.ToString();
                                    }
                                    if (tally == 40)
                                    {
                                        countLowerN = countLowerN + 1;
                                        serial = countLowerN;
                                        label = "n" + serial.ToString();
                                    }
                                    if (tally == 41)
                                    {
                                        countLowerO = countLowerO + 1;
                                        serial = countLowerO;
                                        label = "o" + serial.ToString();
                                    }

                                    if (tally == 42)
                                    {
                                        countLowerP = countLowerP + 1;
                                        serial = countLowerP;
                                        label = "p" + serial.ToString();
                                    }
                                    if (tally == 43)
                                    {
                                        countLowerQ = countLowerQ + 1;
                                        serial = countLowerQ;
                                        label = "q" + serial.ToString();
                                    }
                                    if (tally == 44)
                                    {
                                        countLowerR = countLowerR + 1;
                                        serial = countLowerR;
                                        label = "r" + serial.ToString();
                                    }
                                    if (tally == 45)
                                    {
                                        countLowerS = countLowerS + 1;
                                        serial = countLowerS;
                                        label = "s" + serial.ToString();
                                    }
                                    if (tally == 46)
                                    {
                                        countLowerT = countLowerT + 1;
                                        serial = countLowerT;
                                        label = "t" + serial.ToString();
                                    }

                                    if (tally == 47)
                                    {
                                        countLowerU = countLowerU + 1;
                                        serial = countLowerU;
                                        label = "u" + serial.ToString();
                                    }
                                    if (tally == 48)
                                    {
                                        countLowerV = countLowerV + 1;
                                        serial = countLowerV;
                                        label = "v" + serial.ToString();
                                    }
                                    if (tally == 49)
                                    {
                                        countLowerW = countLowerW + 1;
                                        serial = countLowerW;
                                        label = "w" + serial.ToString();
                                    }
                                    if (tally == 50)
                                    {
                                        countLowerX = countLowerX + 1;
                                        serial = countLowerX;
                                        label = "x" + serial.ToString();
                                    }
                                    if (tally == 51)
                                    {
                                        countLowerY = countLowerY + 1;
                                        serial = countLowerY;
                                        label = "y" + serial.ToString();
                                    }
                                    if (tally == 52)
                                    {
                                        countLowerZ = countLowerZ + 1;
                                        serial = countLowerZ;
                                        label = "z" + serial.ToString();
                                    }
                                    // Polar2Points is given a point, an angle and a distance.
                                    // Reading the angles as radians, 0 moves right, 1.570795 up,
                                    // 3.14159 left and 4.712385 down, and the layout below is
                                    // described that way. Columns are 120 wide: group g starts (g
                                    // - 1) * 120 to the right of the table point, for example 240
                                    // for group 3.
                                    ptRow = Polar2Points(new Point2d(tablePointResult.Value.X, tablePointResult.Value.Y), 0, ((tally - 1) * 120));
                                    // The Y heading sits 40 to the right of the column start, over
                                    // the second value column.
                                    ptYHeader = Polar2Points(ptRow, 0, 40);

                                    // Only the first hole of a group, whose serial is 1, draws the
                                    // header. Later holes of the group add rows below it.
                                    if (serial == 1)
                                    {
                                        // These points, 50, 40, 30 and 20 above the header row,
                                        // are where the fallback note lines go. They reuse names
                                        // from the row layout.
                                        ptRowBottom = Polar2Points(ptRow, 1.570795, 50);

                                        ptMidTop = Polar2Points(ptRow, 1.570795, 40);
                                        ptMidBottom = Polar2Points(ptRow, 1.570795, 30);
                                        ptRightTop = Polar2Points(ptRow, 1.570795, 20);

                                        using (ResultBuffer arg = new ResultBuffer())
                                        {
                                            // The header underline runs from 80 right to 31 left
                                            // of the column start. It also forms the top edge of
                                            // the group's first row, whose box draws only its
                                            // sides and bottom.
                                            ptRightBottom = Polar2Points(ptRow, 0, 80);
                                            ptLeftTop = Polar2Points(ptRow, 3.14159, 31);
                                            // In modes below 3, the group's code sum is written
                                            // right-justified at the column start, height 4, as
                                            // the column title.
                                            if (ptDblRes.Value < 3)
                                            {
                                                arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                arg.Add(new TypedValue((int)LispDataType.Text, "j"));
                                                arg.Add(new TypedValue((int)LispDataType.Text, "R"));
                                                arg.Add(new TypedValue((int)LispDataType.Point2d, ptRow));
                                                arg.Add(new TypedValue((int)LispDataType.Double, 4));
                                                arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                                arg.Add(new TypedValue((int)LispDataType.Text, depth.ToString("0.000")));
                                            }
                                            // Column headings: X at the column start and Y 40 to
                                            // the right, both height 4. The leading spaces move
                                            // the letters away from the insertion point.
                                            arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            arg.Add(new TypedValue((int)LispDataType.Point2d, ptRow));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 4));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                            arg.Add(new TypedValue((int)LispDataType.Text, "     X"));
                                            arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            arg.Add(new TypedValue((int)LispDataType.Point2d, ptYHeader));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 4));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                            arg.Add(new TypedValue((int)LispDataType.Text, "     Y"));
                                            // The empty text token ends the LINE command after its
                                            // points, and every LINE here ends the same way.
                                            arg.Add(new TypedValue((int)LispDataType.Text, "line"));
                                            arg.Add(new TypedValue((int)LispDataType.Point2d, ptRightBottom));
                                            arg.Add(new TypedValue((int)LispDataType.Point2d, ptLeftTop));
                                            arg.Add(new TypedValue((int)LispDataType.Text, ""));
                                            // All tokens in the buffer go out in one acedCmd call,
                                            // in the order they were added.
                                            acedCmd(arg.ResbufObject);
                                        }

                                        // Notes are read from a file in this folder named after
                                        // the code sum with three decimals, for example 104.000
                                        // for code 104. Notes are drawn only in modes below 3.
                                        string notesFolder = "C:\\NC\\";
                                        if (ptDblRes.Value < 3)
                                        {
                                            if (System.IO.File.Exists(notesFolder + depth.ToString("0.000")))
                                            {
                                                using (System.IO.StreamReader sr = new System.IO.StreamReader(notesFolder + depth.ToString("0.000")))
                                                {
                                                    count = 0;
                                                    string noteLine;

                                                    // Each line of the file is written 10 below the
                                                    // previous one, starting 50 above the header row. A
                                                    // sixth line lands on the header row, and any
                                                    // further lines go below it.
                                                    while ((noteLine = sr.ReadLine()) != null)
                                                    {
                                                        ptRowBottom = Polar2Points(ptRow, 1.570795, (50 - count));

                                                        using (ResultBuffer arg = new ResultBuffer())
                                                        {
                                                            arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                            arg.Add(new TypedValue((int)LispDataType.Point2d, ptRowBottom));
                                                            arg.Add(new TypedValue((int)LispDataType.Double, 5));
                                                            arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                                            // label[0] is the group letter, and it starts every
                                                            // note line.
                                                            arg.Add(new TypedValue((int)LispDataType.Text, (label[0] + noteLine)));
                                                            acedCmd(arg.ResbufObject);
                                                        }
                                                        // count is free to reuse here, since the phase 6
                                                        // loop has ended, and it serves as the vertical
                                                        // step.
                                                        count = count + 10;
                                                    }
                                                    // 使用完了後は自動でCloseしてくれます！
                                                }
                                            }
                                            else
                                            {
                                                // Without a notes file, four fixed lines are written
                                                // at 50, 40, 30 and 20 above the header row, each
                                                // starting with the group letter.
                                                using (ResultBuffer arg = new ResultBuffer())
                                                {
                                                    arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                    arg.Add(new TypedValue((int)LispDataType.Point2d, ptRowBottom));
                                                    arg.Add(new TypedValue((int)LispDataType.Double, 5));
                                                    arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                                    arg.Add(new TypedValue((int)LispDataType.Text, (label[0] + "/T1/Z-8.")));
                                                    arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                    arg.Add(new TypedValue((int)LispDataType.Point2d, ptMidTop));
                                                    arg.Add(new TypedValue((int)LispDataType.Double, 5));
                                                    arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                                    arg.Add(new TypedValue((int)LispDataType.Text, (label[0] + "/T10/Z-10.")));
                                                    arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                    arg.Add(new TypedValue((int)LispDataType.Point2d, ptMidBottom));
                                                    arg.Add(new TypedValue((int)LispDataType.Double, 5));
                                                    arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                                    arg.Add(new TypedValue((int)LispDataType.Text, (label[0] + "/T20/Z-20.")));
                                                    arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                                    arg.Add(new TypedValue((int)LispDataType.Point2d, ptRightTop));
                                                    arg.Add(new TypedValue((int)LispDataType.Double, 5));
                                                    arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                                    arg.Add(new TypedValue((int)LispDataType.Text, (label[0] + "/T30/Z-30.")));
                                                    acedCmd(arg.ResbufObject);
                                                }
                                            }
                                        }

                                    }

                                    // Each row is 7 high. The hole with serial s starts (s - 1) *
                                    // 7 below the header row, for example 14 below for serial 3,
                                    // and its bottom edge is 7 lower still.
                                    ptRow = Polar2Points(ptRow, 4.712384999999999, ((serial - 1) * 7));
                                    ptRowBottom = Polar2Points(ptRow, 4.712384999999999, 7);
                                    // The divider sits 40 right and the right edge 80 right, both
                                    // at top and bottom, matching the header underline.
                                    ptMidTop = Polar2Points(ptRow, 0, 40);
                                    ptMidBottom = Polar2Points(ptRowBottom, 0, 40);
                                    ptRightTop = Polar2Points(ptRow, 0, 80);
                                    ptRightBottom = Polar2Points(ptRowBottom, 0, 80);
                                    // The left edge is 31 left of the column start, which leaves
                                    // room for the label.
                                    ptLeftTop = Polar2Points(ptRow, 3.14159, 31);
                                    ptLeftBottom = Polar2Points(ptRowBottom, 3.14159, 31);
                                    // Row text starts 15 left of the column start and 0.7 above
                                    // the row bottom.
                                    ptText = Polar2Points(ptRowBottom, 3.14159, 15);
                                    ptText = Polar2Points(ptText, 1.570795, 0.7);
                                    // In mode 3, the X and Y values are right-justified at 50 and
                                    // 90 to the right of where the text starts.
                                    ptXText = Polar2Points(ptText, 0, 50);
                                    ptYText = Polar2Points(ptText, 0, 90);
                                    // The hole's drawing position is rebuilt by adding the origin
                                    // back to its stored offsets. It is then moved by its largest
                                    // radius along 0.7853975, a quarter of 3.14159, which puts the
                                    // label on that circle, up and to the right of its center.
                                    ptHoleLabel = Polar2Points(new Point2d(posX + ptRes.Value.X, posY + ptRes.Value.Y), 0.7853975, radius);

                                    using (ResultBuffer arg = new ResultBuffer())
                                    {
                                        // Left, bottom and right sides of the row box. The top
                                        // edge comes from the header underline or from the
                                        // previous row's bottom.
                                        arg.Add(new TypedValue((int)LispDataType.Text, "line"));
                                        arg.Add(new TypedValue((int)LispDataType.Point2d, ptLeftTop));
                                        arg.Add(new TypedValue((int)LispDataType.Point2d, ptLeftBottom));
                                        arg.Add(new TypedValue((int)LispDataType.Point2d, ptRightBottom));
                                        arg.Add(new TypedValue((int)LispDataType.Point2d, ptRightTop));
                                        arg.Add(new TypedValue((int)LispDataType.Text, ""));
                                        // Verticals at the column start, between the label and the
                                        // X value, and 40 to the right, between X and Y.
                                        arg.Add(new TypedValue((int)LispDataType.Text, "line"));
                                        arg.Add(new TypedValue((int)LispDataType.Point2d, ptRowBottom));
                                        arg.Add(new TypedValue((int)LispDataType.Point2d, ptRow));
                                        arg.Add(new TypedValue((int)LispDataType.Text, ""));
                                        arg.Add(new TypedValue((int)LispDataType.Text, "line"));
                                        arg.Add(new TypedValue((int)LispDataType.Point2d, ptMidBottom));
                                        arg.Add(new TypedValue((int)LispDataType.Point2d, ptMidTop));
                                        arg.Add(new TypedValue((int)LispDataType.Text, ""));
                                        // Modes below 3 put label, X and Y into one text separated
                                        // by spaces. Other modes place them as separate texts.
                                        if (ptDblRes.Value < 3)
                                        {
                                            arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            arg.Add(new TypedValue((int)LispDataType.Point2d, ptText));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 3));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                            arg.Add(new TypedValue((int)LispDataType.Text, (label + "        " + posX.ToString("0.000") + "       " + posY.ToString("0.000"))));
                                        }
                                        else
                                        {
                                            // The label is left-aligned at ptText, then X and Y
                                            // are right-justified so their decimals line up down
                                            // the column.
                                            arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            arg.Add(new TypedValue((int)LispDataType.Point2d, ptText));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 3));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                            arg.Add(new TypedValue((int)LispDataType.Text, (label)));
                                            arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            arg.Add(new TypedValue((int)LispDataType.Text, "R"));
                                            arg.Add(new TypedValue((int)LispDataType.Point2d, ptXText));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 3));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                            arg.Add(new TypedValue((int)LispDataType.Text, (posX.ToString("0.000"))));
                                            arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                            arg.Add(new TypedValue((int)LispDataType.Text, "R"));
                                            arg.Add(new TypedValue((int)LispDataType.Point2d, ptYText));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 3));
                                            arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                            arg.Add(new TypedValue((int)LispDataType.Text, (posY.ToString("0.000"))));
                                        }
                                        // Every mode also writes the label beside the hole itself
                                        // at height 2.5, so the drawing and the table use the same
                                        // names.
                                        arg.Add(new TypedValue((int)LispDataType.Text, "text"));
                                        arg.Add(new TypedValue((int)LispDataType.Point2d, ptHoleLabel));
                                        arg.Add(new TypedValue((int)LispDataType.Double, 2.5));
                                        arg.Add(new TypedValue((int)LispDataType.Double, 0));
                                        arg.Add(new TypedValue((int)LispDataType.Text, (label)));
                                        acedCmd(arg.ResbufObject);
                                    }
                                    // Reset after the sixth string so that the next hole's record
                                    // starts at field 1.
                                    field = 0;
                                }

                            }
                        }
                        catch (Itjp.Ijcad.Runtime.Exception ex)
                        {
                            // A platform exception during reading or drawing is reported and Abort
                            // is called. Other exception types are not caught here.
                            ed.WriteMessage(ex.Message);
                            objTrans.Abort();
                        }
                        finally
                        {
                            // Disposed on every exit from the inner try, including the return
                            // taken when there are too many groups.
                            objTrans.Dispose();
                        }
                    }
                }
                catch (Itjp.Ijcad.Runtime.Exception ex)
                {
                    // Platform exceptions from the prompts land here, and the closing messages
                    // still print afterwards.
                    ed.WriteMessage(ex.Message);
                }
                // The closing messages print after every run that passes the gate, except when a
                // prompt or the group limit returns early.
                ed.WriteMessage("\n　");
                ed.WriteMessage("\n　");
                ed.WriteMessage("\nNC-ANA");
                ed.WriteMessage("\n終了します");
            }

            else
            {
                // Shown, and nothing else runs, when the current year and month match neither
                // fixed pair.
                System.Windows.Forms.MessageBox.Show("体験期限が過ぎました", "体験版");
            }

        }
    }
}
