/*
 * Hoard treasure row keyed by Challenge and a MinRoll to MaxRoll range, with Gems, Art and Items
 * as text columns. It also has fields that hold the outcome of one roll, and ToString formats
 * those rolled results for display.
 */
using System.Collections.Generic;
using System.Text;

namespace DND5E.Core.Data
{
    public class TreasureHoard
    {
        [SQLite.AutoIncrement]
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        public int Challenge { get; set; }

        public int MinRoll { get; set; }

        public int MaxRoll { get; set; }

        /// <summary>
        /// Roll, the Rolled coin totals and the Rolled lists are public fields, not properties.
        /// sqlite-net maps properties only, so these stay out of the table and carry the results of
        /// a single roll.
        /// </summary>
        public int Roll;

        public int RolledCP;
        public int RolledSP;
        public int RolledEP;
        public int RolledGP;
        public int RolledPP;

        /// <summary>
        /// The lists start empty, so ToString can loop over them without null checks.
        /// </summary>
        public List<TreasureGemstones> RolledGemstones = new List<TreasureGemstones>();

        public List<TreasureArt> RolledArt = new List<TreasureArt>();

        public List<TreasureItem> RolledItems = new List<TreasureItem>();

        public string Gems { get; set; }

        public string Art { get; set; }

        public string Items { get; set; }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // A coin line appears only when its amount is above zero; for example, RolledGP 120
            // gives "   GP: 120". The three section headings are always written, even when a list
            // is empty.
            builder.Append("Coin:\r\n");
            if(RolledCP > 0)
                builder.AppendFormat("   CP: {0}\r\n", RolledCP);
            if (RolledSP > 0)
                builder.AppendFormat("   SP: {0}\r\n", RolledSP);
            if (RolledEP > 0)
                builder.AppendFormat("   EP: {0}\r\n", RolledEP);
            if (RolledGP > 0)
                builder.AppendFormat("   GP: {0}\r\n", RolledGP);
            if (RolledPP > 0)
                builder.AppendFormat("   PP: {0}\r\n", RolledPP);

            builder.Append("\r\nGemstones:\r\n");
            foreach (var gem in RolledGemstones)
            {
                builder.AppendFormat("   {0} ({1})\r\n", gem.Description, gem.Worth);
            }

            builder.Append("\r\n\r\nArtwork:\r\n");
            foreach (var art in RolledArt)
            {
                builder.AppendFormat("   {0} ({1})\r\n", art.Description, art.Worth);
            }

            builder.Append("\r\n\r\nItems:\r\n");
            foreach (var item in RolledItems)
            {
                builder.AppendFormat("   {0}\r\n", item.Item);
            }

            return builder.ToString();
        }
    }
}
