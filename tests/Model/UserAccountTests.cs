/*
 * Checks how UserAccount reads the claims of its stored access token and decides whether the user
 * is logged in. Each test builds an account around a token made by the shared helper, after the
 * start-up has run.
 */
using System;
using System.Collections.Generic;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Authentication;
using Xamarin.Auth;
using Xunit;

namespace DalvoLio.WMS.Publication.Mobile.Model.Tests
{
    public class UserAccountTests
    {
        private static readonly DateTimeOffset Expiry = new DateTimeOffset(2027, 3, 1, 12, 0, 0, TimeSpan.Zero);

        private static UserAccount AccountWithToken(string accessToken)
        {
            ModelTestEnvironment.Start();
            return new UserAccount { Account = new Account("", new Dictionary<string, string> { { "access_token", accessToken } }) };
        }

        [Fact]
        public void PayloadIsReadFromTheToken()
        {
            // employee_id is sent as a string here, yet it is expected back as the number 12.
            var account = AccountWithToken(ModelTestEnvironment.CreateToken(
                "{\"employee_id\":\"12\",\"shop_id\":34,\"client_code\":\"C7\",\"publication_url\":\"http://localhost/publication\"," +
                "\"subscriptions\":[\"DalvoLio.WMS.Publication.General\",\"DalvoLio.WMS.Publication.Leave\"],\"exp\":" + Expiry.ToUnixTimeSeconds() + "}"));

            var payload = account.Payload;

            // The expiry is compared with local time, so the exp seconds come back converted from
            // UTC.
            Assert.Equal((12L, 34L, "C7", "http://localhost/publication", Expiry.LocalDateTime),
                (payload.EmployeeId, payload.ShopId, payload.ClientCode, payload.PublicationUrl, payload.Expiry));
            Assert.Equal(new[] { "DalvoLio.WMS.Publication.General", "DalvoLio.WMS.Publication.Leave" }, payload.Subscriptions);
        }

        [Theory]
        [InlineData(-1, true)]
        [InlineData(1, false)]
        public void IsLoggedInUntilTheTokenExpires(int minutesAfterExpiry, bool loggedIn)
        {
            var account = AccountWithToken(ModelTestEnvironment.CreateToken("{\"employee_id\":12,\"exp\":" + Expiry.ToUnixTimeSeconds() + "}"));

            // One minute before expiry counts as logged in, and one minute after does not.
            Assert.Equal(loggedIn, account.IsLoggedIn(Expiry.LocalDateTime.AddMinutes(minutesAfterExpiry)));
        }

        [Fact]
        public void UnreadableTokenGivesAnEmptyPayload()
        {
            var account = AccountWithToken("not-a-token");

            // An unreadable token still gives a payload object, with a null EmployeeId and an
            // empty, not null, Subscriptions list.
            Assert.Equal((null, 0), (account.Payload.EmployeeId, account.Payload.Subscriptions.Count));
            // Even the earliest possible time counts as logged out with such a token.
            Assert.False(account.IsLoggedIn(DateTime.MinValue));
        }
    }
}
