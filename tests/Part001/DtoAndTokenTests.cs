/*
 * Checks small domain behaviours directly, with no setup or shared state. Company identifiers are
 * normalised when assigned. Access tokens count as expired a margin before their lifetime ends. A
 * token's content and authorization header are built from its credentials and issue time.
 * Enumeration values convert to and from integers.
 */
using System;
using Xunit;
using Zenrilio.Core.SyncDomain.Authorization;
using Zenrilio.Core.SyncDomain.DTO;
using Zenrilio.Core.SyncDomain.Enums;

namespace Zenrilio.Tests.Part001
{
    public class DtoAndTokenTests
    {
        [Fact]
        public void CompanyNumbersLoseSpacesAndDashes()
        {
            // NIP and VATIN lose spaces and dashes on assignment but keep letters, so the country
            // prefix survives; a null REGON stays null, while an unset bank account number reads
            // back as an empty string.
            var company = new CompanyDto { NIP = "123-456-78 90", VATIN = "PL 123-456-78-90", REGON = null };

            Assert.Equal("1234567890", company.NIP);
            Assert.Equal("PL1234567890", company.VATIN);
            Assert.Null(company.REGON);
            Assert.Equal(string.Empty, company.BankAccountNumber);
        }

        [Fact]
        public void TokenIsValidUntilLifetimeMinusMarginFromItsIssueTime()
        {
            var issued = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Local);
            var token = new ZenrilioAccessToken(ZenrilioAccessTokenType.HighLevelToken, new ZenrilioCredentials("key", "machine"), issued);
            var end = issued.AddSeconds(ZenrilioAccessToken.LifetimeSeconds);

            // Validity ends at issue time plus LifetimeSeconds minus the margin: with a margin of
            // 60, a moment 61 seconds before the end passes and one exactly 60 seconds before
            // fails, so the boundary itself counts as expired.
            Assert.True(token.IsValid(issued, 60));
            Assert.True(token.IsValid(end.AddSeconds(-61), 60));
            Assert.False(token.IsValid(end.AddSeconds(-60), 60));
            // With no margin, the end instant given as a UTC time is already invalid, so the check
            // accepts times of either kind.
            Assert.False(token.IsValid(end.ToUniversalTime(), 0));
        }

        [Fact]
        public void TokenHeaderCarriesSignedContentThatChangesWithTime()
        {
            var credentials = new ZenrilioCredentials("key", "machine");
            var now = DateTime.Now;
            var token = new ZenrilioAccessToken(ZenrilioAccessTokenType.LowLevelToken, credentials, now) { HMAC = "sig" };
            // The same credentials one second later must give different content, so the issue time
            // is part of the content.
            var later = new ZenrilioAccessToken(ZenrilioAccessTokenType.LowLevelToken, credentials, now.AddSeconds(1));

            Assert.Contains("key", token.Content);
            Assert.Contains("machine", token.Content);
            Assert.NotEqual(token.Content, later.Content);
            Assert.EndsWith(":sig", token.AuthHeader);
            // The header embeds the Base64 of the UTF-8 content and ends with a colon and the HMAC
            // property, which this test sets by hand.
            Assert.Contains(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(token.Content)), token.AuthHeader);
        }

        [Fact]
        public void ByteBackedEnumsConvertToAndFromInt()
        {
            Assert.Equal(SynchronizationStateEnum.WizardPending, EnumUtilities.ConvertIntToEnum<SynchronizationStateEnum>(1));
            Assert.Equal(3, EnumUtilities.ConvertEnumToInt(SynchronizationStateEnum.StandardSynchronizationStarted));
        }
    }
}
