/*
 * Individual treasure row for a Challenge value and a MinRoll to MaxRoll range. It stores text for
 * each coin type and carries the rolled coin totals for display.
 */
using System.Text;

using SQLite;

namespace DND5E.Core.Data
{
    public class TreasureSingle
    {
        [AutoIncrement, PrimaryKey]
        public int Id { get; set; }

        public int Challenge { get; set; }

        public int MinRoll { get; set; }

        public int MaxRoll { get; set; }

        /// <summary>
        /// Roll and the Rolled totals are fields, so sqlite-net leaves them out of the table. They
        /// hold the outcome of one roll.
        /// </summary>
        public int Roll;

        public int RolledCP;
        public int RolledSP;
        public int RolledEP;
        public int RolledGP;
        public int RolledPP;

        #region Translated

        public string CP { get; set; }

        public string SP { get; set; }

        public string EP { get; set; }

        public string GP { get; set; }

        public string PP { get; set; }

        #endregion


        public override string ToString()
        {
            // Each coin type with a positive total gives one line that starts with its stored
            // text; for example, GP text g with RolledGP 30 gives "g GP: 30". When no total is
            // positive, the result is an empty string.
            StringBuilder builder = new StringBuilder();

            if (RolledCP > 0)
                builder.AppendFormat("{0} CP: {1}\r\n", CP, RolledCP);
            if (RolledSP > 0)
                builder.AppendFormat("{0} SP: {1}\r\n", SP, RolledSP);
            if (RolledEP > 0)
                builder.AppendFormat("{0} EP: {1}\r\n", EP, RolledEP);
            if (RolledGP > 0)
                builder.AppendFormat("{0} GP: {1}\r\n", GP, RolledGP);
            if (RolledPP > 0)
                builder.AppendFormat("{0} PP: {1}\r\n", PP, RolledPP);

            return builder.ToString();
        }
    }
}
