/*
 * Stores who holds each title as one SQLite row keyed by uniqID, with fifty string columns: five
 * colonies times ten titles. Each column holds a PlayerLight serialized by Parser. SetHolder and
 * GetHolder map zero-based colonyID and tytleID to column c(colonyID+1)t(tytleID+1) through nested
 * switches. Before each write, SetHolder clears the skill and power fields of the holder's
 * holdingBirdExemplar.
 */
using SQLite;

namespace CockFighter
{
    public class NetTitles
    {
        /// <summary>
        /// Row key given by the one-argument constructor; the title columns start as null.
        /// </summary>
        [PrimaryKey]
        public string uniqID { get; set; }

        /// <summary>
        /// Columns are one-based while SetHolder and GetHolder take zero-based ids, so c3t7 belongs
        /// to colonyID 2, tytleID 6.
        /// </summary>
        public string c1t1 { get; set; }
        public string c1t2 { get; set; }
        public string c1t3 { get; set; }
        public string c1t4 { get; set; }
        public string c1t5 { get; set; }
        public string c1t6 { get; set; }
        public string c1t7 { get; set; }
        public string c1t8 { get; set; }
        public string c1t9 { get; set; }
        public string c1t10 { get; set; }

        public string c2t1 { get; set; }
        public string c2t2 { get; set; }
        public string c2t3 { get; set; }
        public string c2t4 { get; set; }
        public string c2t5 { get; set; }
        public string c2t6 { get; set; }
        public string c2t7 { get; set; }
        public string c2t8 { get; set; }
        public string c2t9 { get; set; }
        public string c2t10 { get; set; }

        public string c3t1 { get; set; }
        public string c3t2 { get; set; }
        public string c3t3 { get; set; }
        public string c3t4 { get; set; }
        public string c3t5 { get; set; }
        public string c3t6 { get; set; }
        public string c3t7 { get; set; }
        public string c3t8 { get; set; }
        public string c3t9 { get; set; }
        public string c3t10 { get; set; }

        public string c4t1 { get; set; }
        public string c4t2 { get; set; }
        public string c4t3 { get; set; }
        public string c4t4 { get; set; }
        public string c4t5 { get; set; }
        public string c4t6 { get; set; }
        public string c4t7 { get; set; }
        public string c4t8 { get; set; }
        public string c4t9 { get; set; }
        public string c4t10 { get; set; }

        public string c5t1 { get; set; }
        public string c5t2 { get; set; }
        public string c5t3 { get; set; }
        public string c5t4 { get; set; }
        public string c5t5 { get; set; }
        public string c5t6 { get; set; }
        public string c5t7 { get; set; }
        public string c5t8 { get; set; }
        public string c5t9 { get; set; }
        public string c5t10 { get; set; }

        /// <summary>
        /// Empty constructor needed when the SQLite library builds rows.
        /// </summary>
        public NetTitles()
        { }

        public NetTitles(string uniqID)
        {
            this.uniqID = uniqID;
        }

        /// <summary>
        /// Serializes the holder and hands it to the string overload. That overload deserializes,
        /// clears fields and serializes again, so the caller's object is left unchanged.
        /// </summary>
        public void SetHolder(int colonyID, int tytleID, PlayerLight titleHolder)
        {
            string titleHolderJSON = Parser.Parse(titleHolder);
            SetHolder(colonyID, tytleID, titleHolderJSON);
        }

        /// <summary>
        /// Works on a fresh deserialized copy, sets five holdingBirdExemplar fields to null, and
        /// returns the new JSON. holdingBirdExemplar must be non-null, or these assignments throw
        /// NullReferenceException.
        /// </summary>
        private string SetNullToPlayerLight (string titleHolderJSON)
        {
            var pL = Parser.DeParse<PlayerLight>(titleHolderJSON);
            pL.holdingBirdExemplar.skillUpdatingSpeed = null;
            pL.holdingBirdExemplar.skillUpdatingAccuracy = null;
            pL.holdingBirdExemplar.skillUpdatingEndur = null;
            pL.holdingBirdExemplar.skillUpdatingPower = null;
            pL.holdingBirdExemplar.powerControllerNew = null;
            return Parser.Parse(pL);
        }

        /// <summary>
        /// Stores the stripped JSON in the matching column. A colonyID outside 0–4 or a tytleID
        /// outside 0–9 matches no case and changes nothing, but the stripping still runs first and
        /// can still throw.
        /// </summary>
        public void SetHolder(int colonyID, int tytleID, string titleHolderJSON)
        {
            titleHolderJSON = SetNullToPlayerLight(titleHolderJSON);
            // For example, colonyID 1 and tytleID 3 reach case 1 and then case 3, writing c2t4.
            switch (colonyID)
            {
                case 0:
                    switch (tytleID)
                    {
                        case 0: this.c1t1 = titleHolderJSON; break;
                        case 1: this.c1t2 = titleHolderJSON; break;
                        case 2: this.c1t3 = titleHolderJSON; break;
                        case 3: this.c1t4 = titleHolderJSON; break;
                        case 4: this.c1t5 = titleHolderJSON; break;
                        case 5: this.c1t6 = titleHolderJSON; break;
                        case 6: this.c1t7 = titleHolderJSON; break;
                        case 7: this.c1t8 = titleHolderJSON; break;
                        case 8: this.c1t9 = titleHolderJSON; break;
                        case 9: this.c1t10 = titleHolderJSON; break;
                    }
                break;

                // Each outer case breaks after its inner switch, so a write can land in only one
                // colony's columns.
                case 1:
                    switch (tytleID)
                    {
                        case 0: this.c2t1 = titleHolderJSON; break;
                        case 1: this.c2t2 = titleHolderJSON; break;
                        case 2: this.c2t3 = titleHolderJSON; break;
                        case 3: this.c2t4 = titleHolderJSON; break;
                        case 4: this.c2t5 = titleHolderJSON; break;
                        case 5: this.c2t6 = titleHolderJSON; break;
                        case 6: this.c2t7 = titleHolderJSON; break;
                        case 7: this.c2t8 = titleHolderJSON; break;
                        case 8: this.c2t9 = titleHolderJSON; break;
                        case 9: this.c2t10 = titleHolderJSON; break;
                    }
                break;

                case 2:
                    switch (tytleID)
                    {
                        case 0: this.c3t1 = titleHolderJSON; break;
                        case 1: this.c3t2 = titleHolderJSON; break;
                        case 2: this.c3t3 = titleHolderJSON; break;
                        case 3: this.c3t4 = titleHolderJSON; break;
                        case 4: this.c3t5 = titleHolderJSON; break;
                        case 5: this.c3t6 = titleHolderJSON; break;
                        case 6: this.c3t7 = titleHolderJSON; break;
                        case 7: this.c3t8 = titleHolderJSON; break;
                        case 8: this.c3t9 = titleHolderJSON; break;
                        case 9: this.c3t10 = titleHolderJSON; break;
                    }
                break;

                case 3:
                    switch (tytleID)
                    {
                        case 0: this.c4t1 = titleHolderJSON; break;
                        case 1: this.c4t2 = titleHolderJSON; break;
                        case 2: this.c4t3 = titleHolderJSON; break;
                        case 3: this.c4t4 = titleHolderJSON; break;
                        case 4: this.c4t5 = titleHolderJSON; break;
                        case 5: this.c4t6 = titleHolderJSON; break;
                        case 6: this.c4t7 = titleHolderJSON; break;
                        case 7: this.c4t8 = titleHolderJSON; break;
                        case 8: this.c4t9 = titleHolderJSON; break;
                        case 9: this.c4t10 = titleHolderJSON; break;
                    }
                break;

                case 4:
                    switch (tytleID)
                    {
                        case 0: this.c5t1 = titleHolderJSON; break;
                        case 1: this.c5t2 = titleHolderJSON; break;
                        case 2: this.c5t3 = titleHolderJSON; break;
                        case 3: this.c5t4 = titleHolderJSON; break;
                        case 4: this.c5t5 = titleHolderJSON; break;
                        case 5: this.c5t6 = titleHolderJSON; break;
                        case 6: this.c5t7 = titleHolderJSON; break;
                        case 7: this.c5t8 = titleHolderJSON; break;
                        case 8: this.c5t9 = titleHolderJSON; break;
                        case 9: this.c5t10 = titleHolderJSON; break;
                    }
                break;
            }
        }

        /// <summary>
        /// Reads the column chosen by the same mapping and deserializes it. Out-of-range ids leave
        /// string.Empty, and a column never written passes null. In both cases the result is
        /// whatever Parser.DeParse returns for that input.
        /// </summary>
        public PlayerLight GetHolder (int colonyID, int tytleID)
        {
            string titleHolderJSON = string.Empty;
            // For example, colonyID 4 and tytleID 9 read c5t10, the last column.
            switch (colonyID)
            {
                case 0:
                    switch (tytleID)
                    {
                        case 0: titleHolderJSON = this.c1t1; break;
                        case 1: titleHolderJSON = this.c1t2; break;
                        case 2: titleHolderJSON = this.c1t3; break;
                        case 3: titleHolderJSON = this.c1t4; break;
                        case 4: titleHolderJSON = this.c1t5; break;
                        case 5: titleHolderJSON = this.c1t6; break;
                        case 6: titleHolderJSON = this.c1t7; break;
                        case 7: titleHolderJSON = this.c1t8; break;
                        case 8: titleHolderJSON = this.c1t9; break;
                        case 9: titleHolderJSON = this.c1t10; break;
                    }
                break;

                case 1:
                    switch (tytleID)
                    {
                        case 0: titleHolderJSON = this.c2t1; break;
                        case 1: titleHolderJSON = this.c2t2; break;
                        case 2: titleHolderJSON = this.c2t3; break;
                        case 3: titleHolderJSON = this.c2t4; break;
                        case 4: titleHolderJSON = this.c2t5; break;
                        case 5: titleHolderJSON = this.c2t6; break;
                        case 6: titleHolderJSON = this.c2t7; break;
                        case 7: titleHolderJSON = this.c2t8; break;
                        case 8: titleHolderJSON = this.c2t9; break;
                        case 9: titleHolderJSON = this.c2t10; break;
                    }
                break;

                case 2:
                    switch (tytleID)
                    {
                        case 0: titleHolderJSON = this.c3t1; break;
                        case 1: titleHolderJSON = this.c3t2; break;
                        case 2: titleHolderJSON = this.c3t3; break;
                        case 3: titleHolderJSON = this.c3t4; break;
                        case 4: titleHolderJSON = this.c3t5; break;
                        case 5: titleHolderJSON = this.c3t6; break;
                        case 6: titleHolderJSON = this.c3t7; break;
                        case 7: titleHolderJSON = this.c3t8; break;
                        case 8: titleHolderJSON = this.c3t9; break;
                        case 9: titleHolderJSON = this.c3t10; break;
                    }
                break;

                case 3:
                    switch (tytleID)
                    {
                        case 0: titleHolderJSON = this.c4t1; break;
                        case 1: titleHolderJSON = this.c4t2; break;
                        case 2: titleHolderJSON = this.c4t3; break;
                        case 3: titleHolderJSON = this.c4t4; break;
                        case 4: titleHolderJSON = this.c4t5; break;
                        case 5: titleHolderJSON = this.c4t6; break;
                        case 6: titleHolderJSON = this.c4t7; break;
                        case 7: titleHolderJSON = this.c4t8; break;
                        case 8: titleHolderJSON = this.c4t9; break;
                        case 9: titleHolderJSON = this.c4t10; break;
                    }
                break;

                case 4:
                    switch (tytleID)
                    {
                        case 0: titleHolderJSON = this.c5t1; break;
                        case 1: titleHolderJSON = this.c5t2; break;
                        case 2: titleHolderJSON = this.c5t3; break;
                        case 3: titleHolderJSON = this.c5t4; break;
                        case 4: titleHolderJSON = this.c5t5; break;
                        case 5: titleHolderJSON = this.c5t6; break;
                        case 6: titleHolderJSON = this.c5t7; break;
                        case 7: titleHolderJSON = this.c5t8; break;
                        case 8: titleHolderJSON = this.c5t9; break;
                        case 9: titleHolderJSON = this.c5t10; break;
                    }
                break;
            }

            // Each call deserializes a new PlayerLight, so changes to the returned object are not
            // stored until it is passed back through SetHolder.
            return Parser.DeParse<PlayerLight>(titleHolderJSON);
        }
    }
}
