/*
 * Product picture carried as a byte array with file name and IsMain flag.
 */
namespace Zenrilio.ConnectorAPI.DTO
{
    public class ProductPictureDtoAPI : GenericDtoAPI
    {
        public int ZenrilioProductId { get; set; }
        public string FileName { get; set; }
        public byte[] Picture { get; set; }
        public bool IsMain { get; set; }
    }
}
