/*
 * Holds one die or term: its expression, value, sign and per-die results; both constructors start
 * IndividualResults empty so callers can add to it at once.
 */
using System.Collections.Generic;

namespace DND5E.Core.Models
{
    public class DiceResult
    {
        public string Expression { get; set; }
        public int Roll { get; set; }
        public List<DiceResult> IndividualResults { get; set; }
        public string Operand { get; set; }

        public DiceResult(string exp, int roll)
        {
            Expression = exp;
            Roll = roll;
            IndividualResults = new List<DiceResult>();
        }

        public DiceResult()
        {
            IndividualResults = new List<DiceResult>();
        }
    }
}
