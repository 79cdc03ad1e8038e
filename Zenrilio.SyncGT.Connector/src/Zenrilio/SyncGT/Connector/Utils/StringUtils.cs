using System;

namespace Zenrilio.SyncGT.Connector.Utils
{
    /// <summary>
    /// Porównywanie napisów przy sprawdzaniu, czy dane z zamówienia odpowiadają danym kontrahenta.
    /// </summary>
    public static class StringUtils
    {
        private const string PolskieZnaki = "ąćęłńóśźżĄĆĘŁŃÓŚŹŻ";
        private const string Zamienniki = "acelnoszzACELNOSZZ";

        /// <summary>
        /// Zamienia polskie litery na ich odpowiedniki bez znaków diakrytycznych, np. "Łódź" na "Lodz".
        /// </summary>
        public static string ZamienPolskieZnaki(string input)
        {
            var znaki = input.ToCharArray();
            for (int i = 0; i < znaki.Length; i++)
            {
                int index = PolskieZnaki.IndexOf(znaki[i]);
                if (index >= 0)
                {
                    znaki[i] = Zamienniki[index];
                }
            }
            return new string(znaki);
        }

        /// <summary>
        /// Współczynnik Dice'a liczony na parach sąsiednich znaków (bigramach): 1 dla napisów równych,
        /// 0 dla napisów bez wspólnej pary. Napisy krótsze niż dwa znaki są podobne tylko wtedy, gdy są równe.
        /// </summary>
        public static double DiceCoefficient(string first, string second)
        {
            if (first.Length < 2 || second.Length < 2)
            {
                return first == second ? 1.0 : 0.0;
            }
            var pary = new System.Collections.Generic.List<string>();
            for (int i = 0; i < first.Length - 1; i++)
            {
                pary.Add(first.Substring(i, 2));
            }
            int wspolne = 0;
            for (int i = 0; i < second.Length - 1; i++)
            {
                // Każda para z pierwszego napisu liczy się najwyżej raz.
                if (pary.Remove(second.Substring(i, 2)))
                {
                    wspolne++;
                }
            }
            return 2.0 * wspolne / (first.Length - 1 + second.Length - 1);
        }

        /// <summary>
        /// Odległość Damerau-Levenshteina (wariant z ograniczoną transpozycją): najmniejsza liczba wstawień,
        /// usunięć, zamian i przestawień sąsiednich znaków, która zmienia jeden napis w drugi.
        /// </summary>
        public static int DamerauLevenshteinDistance(string first, string second)
        {
            var d = new int[first.Length + 1, second.Length + 1];
            for (int i = 0; i <= first.Length; i++) d[i, 0] = i;
            for (int j = 0; j <= second.Length; j++) d[0, j] = j;
            for (int i = 1; i <= first.Length; i++)
            {
                for (int j = 1; j <= second.Length; j++)
                {
                    int koszt = first[i - 1] == second[j - 1] ? 0 : 1;
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + koszt);
                    if (i > 1 && j > 1 && first[i - 1] == second[j - 2] && first[i - 2] == second[j - 1])
                    {
                        d[i, j] = Math.Min(d[i, j], d[i - 2, j - 2] + koszt);
                    }
                }
            }
            return d[first.Length, second.Length];
        }
    }
}
