// Stand-in for the identity server and the publication web API: builds the web application with both.
using System.Text.Json;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.Extensions.Options;

namespace PublicationServer
{
    /// <summary>
    /// Builds the server from the command line's arguments: <c>--urls</c>, <c>--data FILE</c> (default: data.json
    /// beside the server) and <c>--employee ID</c> (the employee that signing in gives; default: the data's first).
    /// In-process tests call <see cref="Build"/> and start the result themselves; the <see cref="Store"/> is a service.
    /// </summary>
    public static class PublicationServerApp
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var store = Store.Load(builder.Configuration["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            builder.Services.AddSingleton(store);
            var signedIn = long.TryParse(builder.Configuration["employee"], out var id) ? id : store.Employees[0].Id;
            if (store.Find(signedIn) == null)
                throw new ArgumentException($"Employee {signedIn} is not in the data.");

            var app = builder.Build();
            MapIdentity(app.MapGroup("/identity/connect/v2"), store, signedIn);
            PublicationApi.Map(app.MapGroup("/publication"), store, app.Logger);
            return app;
        }

        /// <summary>
        /// A plain sign-in service: authorize signs the chosen employee in at once (implicit flow), renewal
        /// gives a fresh token unless the data refuses it.
        /// </summary>
        private static void MapIdentity(RouteGroupBuilder identity, Store store, long signedIn)
        {
            identity.MapGet("/authorize", (HttpRequest request) =>
            {
                string redirectUri = request.Query["redirect_uri"];
                if (string.IsNullOrEmpty(redirectUri) || request.Query["response_type"] != "token")
                    return Results.BadRequest();
                string token;
                lock (store)
                    token = IssueToken(request, store, store.Find(signedIn));
                return Results.Redirect($"{redirectUri}#access_token={token}&token_type=bearer&state={Uri.EscapeDataString(request.Query["state"].ToString())}");
            });

            identity.MapGet("/accessTokenRenew", (HttpRequest request) => Call(request, store, null, null, employee =>
                employee.RefuseRenewal ? Error(400, 99998) : new { access_token = IssueToken(request, store, employee) }));
        }

        public static string IssueToken(HttpRequest request, Store store, Store.Employee employee)
        {
            return AccessTokens.Issue(employee, store.ClientCode, $"{request.Scheme}://{request.Host}/publication", TimeSpan.FromMinutes(store.TokenMinutes));
        }

        public static IResult Error(int status, int errorCode) => Results.Json(new { ErrorCode = errorCode }, statusCode: status);

        public static IResult Message(int status, string functionalMessage) => Results.Json(new { FunctionalMessage = functionalMessage }, statusCode: status);

        /// <summary>
        /// Runs one call for the token's employee: 401 without a valid token, 404 with ErrorCode 4 for another
        /// employee (or one the data lacks), 6 for another shop. The work answers an IResult or a value sent as JSON.
        /// </summary>
        public static IResult Call(HttpRequest request, Store store, long? employeeId, long? shopId, Func<Store.Employee, object> work)
        {
            var token = AccessTokens.Read(request);
            if (token == null)
                return Results.Unauthorized();
            if (employeeId.HasValue && employeeId != token.Value.EmployeeId)
                return Error(404, 4);
            if (shopId.HasValue && shopId != token.Value.ShopId)
                return Error(404, 6);
            lock (store)
            {
                var employee = store.Find(token.Value.EmployeeId);
                if (employee == null)
                    return Error(404, 4);
                try
                {
                    var answer = work(employee);
                    return answer as IResult ?? Results.Json(answer);
                }
                catch (ArgumentOutOfRangeException)
                {
                    return Results.BadRequest();
                }
            }
        }

        /// <summary>
        /// As <see cref="Call"/>, with the request's JSON body.
        /// </summary>
        public static async Task<IResult> Call<TBody>(HttpRequest request, Store store, long employeeId, long? shopId, Func<Store.Employee, TBody, object> work)
        {
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            var options = request.HttpContext.RequestServices.GetRequiredService<IOptions<JsonOptions>>().Value.SerializerOptions;
            TBody body = default;
            var parsed = true;
            try
            {
                body = JsonSerializer.Deserialize<TBody>(text, options);
            }
            catch (JsonException)
            {
                parsed = false;
            }
            return Call(request, store, employeeId, shopId, employee => parsed && body != null ? work(employee, body) : Results.BadRequest());
        }
    }
}
