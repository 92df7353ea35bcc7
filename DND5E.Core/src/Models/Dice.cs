/*
 * Turns dice expressions such as "2d6+3" into numbers in three ways: a random roll with per-die
 * detail, a rounded average, and a maximum. Each method splits the text on '+' and '-' into terms,
 * and separately collects those signs in order, so the sign before term i sits at index i-1 of the
 * sign list. All random draws go through Roll and its single static Random. DiceResults then holds
 * the signed terms and renders each die with its sign.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DND5E.Core.Controllers;
using DND5E.Core.ViewModels.Combat;
using MvvmCross.Platform;

namespace DND5E.Core.Models
{
    public class Dice
    {
        private static readonly Random random = new Random();
        /// <summary>
        /// Splitting drops the signs themselves, which is why getOperandFromExpression recovers
        /// them separately.
        /// </summary>
        private const string RollPattern = @"\+|-";

        /// <summary>
        /// Sums count draws of 1..sides; Next(sides) gives 0..sides-1, hence the +1. A count of
        /// zero or less yields 0, e.g. Roll(6, 0) is 0, which GetAverageHp relies on for flat
        /// terms.
        /// </summary>
        public static DiceResult Roll(int sides, int count)
        {
            int roll = 0;
            for (int i = 1; i <= count; i++)
            {
                roll += random.Next(sides) + 1;
            }

            return new DiceResult($"{count}d{sides}", roll);
        }

        /// <summary>
        /// Gives the expected value of the first term plus only the first modifier, each die
        /// counting (sides+1)/2 from the table below. Example "2d8+4": 2*4.5 + 4 = 13; "3d6-1":
        /// 10.5 - 1 = 9.5, rounded away from zero to 10. Any later terms are ignored.
        /// </summary>
        public static DiceResult GetAverageHp(string exp)
        {
            string[] splitPlusMinus = Regex.Split(exp, RollPattern);
            string roll = splitPlusMinus[0];
            double modifier = 0;
            if (splitPlusMinus.Length > 1)
            {
                modifier = double.Parse(splitPlusMinus[1]);
                // The first '+' or '-' found is the one between the first two terms, so it is the
                // modifier's sign.
                if (getOperandFromExpression(exp)[0] == "-")
                {
                    modifier = -modifier;
                }
            }

            int sides = 0;
            int count = 0;
            // A flat term with no 'd' leaves sides at 0, which falls to the default branch and
            // rolls zero dice, giving the modifier alone.
            if (roll.IndexOf("d", StringComparison.Ordinal) != -1)
            {
                // Text like "d8" has an empty count, so int.Parse throws here, and this method has
                // no catch.
                count = int.Parse(roll.Split('d')[0]);
                sides = int.Parse(roll.Split('d')[1]);
            }

            double avgRoll = 1;
            switch (sides)
            {
                case 4:
                    avgRoll = count * 2.5;
                    break;
                case 6:
                    avgRoll = count * 3.5;
                    break;
                case 8:
                    avgRoll = count * 4.5;
                    break;
                case 10:
                    avgRoll = count * 5.5;
                    break;
                case 12:
                    avgRoll = count * 6.5;
                    break;
                case 20:
                    avgRoll = count * 10.5;
                    break;
                default:
                    // Die sizes outside the table get a real random roll instead of an average,
                    // with the modifier truncated toward zero, so "1d3+2" varies between calls.
                    return new DiceResult(exp, Roll(sides, count).Roll + (int)modifier);
            }

            // Rounding happens once on the summed value, not per term.
            return new DiceResult(exp, Convert.ToInt16(Math.Round((avgRoll + modifier), MidpointRounding.AwayFromZero)));
        }

        /// <summary>
        /// Rolls every term, keeping each die as its own DiceResult, and sums the terms with their
        /// signs into Total. Example "2d6+3" with dice 4 and 2: terms 6 and 3, Total 9. Any parse
        /// failure returns a fixed 1d1 result with Total 1 instead of throwing.
        /// </summary>
        public static DiceResults RollDiceExpression(string exp)
        {
            try
            {
                // Empty or null input gives a single 1d1 result of 1, with no Expression set.
                if (string.IsNullOrEmpty(exp))
                {
                    var diceResult = new DiceResult("1d1", 1);
                    return new DiceResults() { Results = new List<DiceResult>() { diceResult } };
                }

                var results = new List<DiceResult>();
                var diceResults = new DiceResults() { Expression = exp };

                string[] individualRolls = Regex.Split(exp, RollPattern);
                var operands = getOperandFromExpression(exp);
                foreach (var roll in individualRolls)
                {
                    // A "0" term shows no die but keeps its place, so each sign stays on its own term.
                    if (roll == "0")
                    {
                        results.Add(new DiceResult() { Expression = roll });
                        continue;
                    }

                    var diceResult = new DiceResult() { Expression = roll };
                    // A flat number still gets one entry in IndividualResults so ResultString
                    // prints it.
                    if (roll.IndexOf('d') == -1)
                    {
                        diceResult.Roll = int.Parse(roll);
                        diceResult.IndividualResults.Add(new DiceResult(roll, diceResult.Roll) { Operand = "+" });
                        results.Add(diceResult);
                        continue;
                    }

                    var numberOfDice = int.Parse(roll.Split('d')[0]);
                    var typeOfDice = int.Parse(roll.Split('d')[1]);

                    // A zero side count or zero count is raised to 1, so "0d6" rolls one d6 and
                    // "2d0" gives 2.
                    if (typeOfDice == 0)
                    {
                        typeOfDice = 1;
                    }

                    if (numberOfDice == 0)
                    {
                        numberOfDice = 1;
                    }

                    for (int i = 0; i < numberOfDice; i++)
                    {
                        // Dice are rolled one at a time so each value is kept; the term's Roll is
                        // their sum.
                        var dieRoll = Roll(typeOfDice, 1).Roll;
                        var dieResult = new DiceResult($"1d{typeOfDice}", dieRoll);
                        dieResult.Operand = "+";
                        diceResult.IndividualResults.Add(dieResult);
                    }
                    diceResult.Roll = diceResult.IndividualResults.Sum(x => x.Roll);
                    results.Add(diceResult);
                }

                foreach (var result in results)
                {
                    // Every term is a new instance, so IndexOf finds this exact object and equals
                    // the loop position.
                    int curResultPosition = results.IndexOf(result);

                    if (results.IndexOf(result) == 0)
                    {
                        diceResults.Total += result.Roll;
                        continue;
                    }

                    // A minus also marks every die of the term, so ResultString prints each of
                    // them with '-'.
                    if (operands[curResultPosition - 1] == "-")
                    {
                        diceResults.Total -= result.Roll;
                        result.Operand = "-";
                        result.IndividualResults.ForEach(x => x.Operand = "-");
                    }
                    else
                    {
                        diceResults.Total += result.Roll;
                        result.Operand = "+";
                    }
                }

                diceResults.Results = results;
                return diceResults;
            }
            catch (Exception)
            {
                // A leading sign leaves an empty first term and text like "d6" an empty count;
                // both fail int.Parse and end here.
                var diceResult = new DiceResult("1d1", 1);
                return new DiceResults() { Expression = "1d1", Results = new List<DiceResult>() { diceResult }, Total = 1 };
            }
        }

        /// <summary>
        /// Returns the highest value the expression can take: each added die at its top face and
        /// each subtracted die at 1. Example "1d20-1d4+2": 20 - 1 + 2 = 21. Unlike
        /// RollDiceExpression it has no catch, so bad text throws.
        /// </summary>
        public static DiceResult GetMaxRollFromDiceExpression(string exp)
        {
            int result = 0;
            string[] individualRolls = Regex.Split(exp, RollPattern);
            var operands = getOperandFromExpression(exp);
            var termValues = new List<int>();
            foreach (var roll in individualRolls)
            {
                // A "0" term keeps its place, so each sign stays on its own term.
                if (roll == "0")
                {
                    termValues.Add(0);
                    continue;
                }

                if (roll.IndexOf('d') == -1)
                {
                    termValues.Add(int.Parse(roll));
                    continue;
                }

                var numberOfDice = int.Parse(roll.Split('d')[0]);
                var typeOfDice = int.Parse(roll.Split('d')[1]);

                // The side count is raised from 0 to 1, but the count is not, so "0d6" adds 0.
                if (typeOfDice == 0)
                {
                    typeOfDice = 1;
                }

                // A subtracted term is at its least, a one on each die.
                termValues.Add(termValues.Count > 0 && operands[termValues.Count - 1] == "-" ? numberOfDice : numberOfDice * typeOfDice);
            }

            // The first term is taken as positive; each later term uses the sign written before
            // it.
            for (int i = 0; i < termValues.Count; i++)
            {
                if (i == 0)
                {
                    result = termValues[i];
                }
                else if (operands[i - 1] == "-")
                {
                    result -= termValues[i];
                }
                else
                {
                    result += termValues[i];
                }
            }

            return new DiceResult(exp, result);
        }

        /// <summary>
        /// Collects every '+' and '-' in order, one string each. Because the same characters drive
        /// Regex.Split, this list has one fewer entry than the split terms.
        /// </summary>
        private static List<string> getOperandFromExpression(string value)
        {
            var operands = new List<string>();
            for (int index = 0; index < value.Length; index++)
            {
                if (value[index] == '+' || value[index] == '-')
                {
                    operands.Add(value.Substring(index, 1));
                }
            }
            return operands;
        }

        public class RollArgs
        {
        }
    }

    public class DiceResults
    {
        public int Total { get; set; }
        public List<DiceResult> Results { get; set; }
        public string Expression { get; set; }

        /// <summary>
        /// Joins every die value with its sign, leaving only the very first die unsigned:
        /// "1d20-2d4" rolled 15, 3 and 1 gives "15-3-1". Terms with no dice, such as "0", print
        /// nothing. Text over 50 characters is replaced by an empty string.
        /// </summary>
        public string ResultString
        {
            get
            {
                var resultString = new System.Text.StringBuilder();
                foreach (var result in Results)
                {
                    foreach (var ir in result.IndividualResults)
                    {
                        // Both indexes must be 0, so if the first term has no dice, the next die
                        // still gets its sign prefix.
                        if (result.IndividualResults.IndexOf(ir) == 0 && Results.IndexOf(result) == 0)
                        {
                            resultString.Append(ir.Roll);
                        }
                        else
                        {
                            resultString.Append(ir.Operand);
                            resultString.Append(ir.Roll);
                        }
                    }
                }

                return resultString.ToString().Length > 50 ? "" : resultString.ToString();
            }
        }
    }
}
