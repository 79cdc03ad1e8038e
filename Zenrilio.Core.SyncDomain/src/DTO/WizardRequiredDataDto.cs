/*
 * Bundles company data, custom field captions and lists of groups, price levels, payment methods,
 * warehouses and document categories; no list is created here, so each stays null until set.
 */
using System.Collections.Generic;

namespace Zenrilio.Core.SyncDomain.DTO
{
    /// <summary>
    /// Dane firmy wysyłane do kreatora sklepu.
    /// </summary>
    public class WizardRequiredDataDto
    {
        public CompanyDto Company { get; set; }
        public CustomFieldDto CustomFields { get; set; }
        public IList<GroupDto> Groups { get; set; }
        public IList<PriceLevelDto> PriceLeveles { get; set; }
        public IList<PaymentMethodDto> PaymentMethods { get; set; }
        public IList<WarehouseDto> Warehouses { get; set; }
        public IList<DocumentCategoryDto> DocumentCategories { get; set; }
    }
}
