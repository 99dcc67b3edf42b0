using System.Globalization;

namespace MMO.Common.Utils
{
    /// <summary>
    /// How a purchase request carries its amount: mixed with a key made from the session token
    /// (the device token the account logged in with), so the request holds for that session only.
    /// </summary>
    public static class Shop
    {
        public static string GetHashFromMoney(string sessionToken, int money)
        {
            return (money ^ Key(sessionToken)).ToString("x8", CultureInfo.InvariantCulture);
        }

        public static int GetMoneyFromHash(string sessionToken, string reqToken)
        {
            return int.Parse(reqToken, NumberStyles.HexNumber, CultureInfo.InvariantCulture) ^ Key(sessionToken);
        }

        private static int Key(string sessionToken)
        {
            int key = 17;
            foreach (char c in sessionToken)
                key = key * 31 + c;
            return key;
        }
    }
}
