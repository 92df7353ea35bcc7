/*
 * Plain pair of a coin type name and its expression text, held in public fields.
 */
namespace DND5E.Core.Data
{
    public class TreasureCoinRoll
    {
        public string CoinType;

        public string Expression;
    }
}
