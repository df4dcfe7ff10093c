/*
 * Starts the web server: registers controllers with the error filter and the CommServe services,
 * gives ServiceContext the request accessor, adds sign-in, maps controllers, then serves.
 */
using GALLANIX.WebServer.Handlers.Common;
using GALLANIX.WebServer.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Stubs;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers(options => options.Filters.Add<HandlerExceptionFilter>());
builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton<CommServeStandIn>();
builder.Services.AddSingleton<CommServ>();
builder.Services.AddScoped<IExchangeDbContext, ExchangeDbContext>();
WebApplication app = builder.Build();
// ServiceContext resolves settings and services through the current request, so this must be set
// before Run.
ServiceContext.Accessor = app.Services.GetRequiredService<IHttpContextAccessor>();
app.UseSignInStandIn();
app.MapControllers();
app.Run();
