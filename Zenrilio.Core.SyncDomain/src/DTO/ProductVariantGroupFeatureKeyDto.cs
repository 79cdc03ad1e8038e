/*
 * Holds two integer ids, a feature key id and a product variant group id, on a GenericDto.
 */
namespace Zenrilio.Core.SyncDomain.DTO
{
    public class ProductVariantGroupFeatureKeyDto : GenericDto
    {
        /// <summary>
        /// Both ids are plain ints, so they read as zero until set.
        /// </summary>
        public int ZenrilioFeatureKeyId
        {
            get;
            set;
        }

        public int ZenrilioProductVariantGroupId
        {
            get;
            set;
        }
    }
}
