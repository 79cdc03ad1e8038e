/*
 * Carries a single count of pending orders as a plain data object.
 */
namespace Zenrilio.Core.SyncDomain.DTO {
    public class WebsiteInfoDto {
        /// <summary>
        /// Defaults to zero until a caller sets it.
        /// </summary>
        public int  NumberOfPendingOrders { get; set; }
    }
}
