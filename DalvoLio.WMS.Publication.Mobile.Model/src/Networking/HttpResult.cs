/*
 * Result types for HTTP calls: a nullable error code and a functional message, with
 * HttpValuedResult adding a typed payload.
 */
using System.Net.Http;
using DalvoLio.WMS.Publication.Mobile.Model.Networking.Clients;
using Xamarin.Forms;

namespace DalvoLio.WMS.Publication.Mobile.Model.Networking
{
    public class HttpResult
    {
        public int? ErrorCode { get; set; }
        public string FunctionalMessage { get; set; }
        public bool HasError
        {
            get
            {
                // An error code alone is enough; with no code, a message of only whitespace does
                // not count, so HasError is false.
                return this.ErrorCode.HasValue || !string.IsNullOrWhiteSpace(this.FunctionalMessage);
            }
        }
    }

    public class HttpValuedResult<T> : HttpResult
    {
        public T Value { get; set; }
    }
}
