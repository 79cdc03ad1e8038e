namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Wspólna podstawa obiektów synchronizowanych: identyfikator w programie sprzedażowym i w
    /// sklepie (null, dopóki obiekt nie został wysłany).
    /// </summary>
    public class GenericDto
    {
        public int SubiektId { get; set; }
        public int? ZenrilioId { get; set; }

        /// <summary>
        /// Usuwa spacje i myślniki z numeru, np. "123-456-78 90" daje "1234567890"; null zostaje null.
        /// </summary>
        protected static string ClearNumberFormatting(string number)
        {
            return number == null ? null : number.Replace(" ", "").Replace("-", "");
        }
    }
}
