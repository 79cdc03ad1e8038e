/*
 * Defines four picture records. One is a full picture with file name, raw bytes and main flag.
 * Another is a request pairing SubiektId with a product id. A third is a URL result keyed by both
 * ids, and the last is a picture info record without bytes.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class ProductPictureDto : GenericDto
    {
        public int ZenrilioProductId { get; set; }

        public string FileName { get; set; }

        public byte[] Picture { get; set; }
        
        public bool IsMain { get; set; }
    }

    public class ProductPictureUrlRequestDto
    {
        public int SubiektId { get; set; }

        public int ZenrilioProductId { get; set; }
    }

    public class ProductPictureUrlDto
    {
        public int ZenrilioId { get; set; }
        public int SubiektId { get; set; }

        public string Url { get; set; }
    }

    public class ProductPictureInfoDto : GenericDto
    {
        public int ZenrilioProductId { get; set; }

        public bool IsMain { get; set; }
    }
}
