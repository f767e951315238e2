// Stand-in for the maker's "more games" feed server: serves wwwroot/moregames (games.xml and blank
// PNG icons) as static files. Start it with --urls http://127.0.0.1:PORT and give the player
// http_proxy=http://127.0.0.1:PORT; Kestrel answers the proxy form of the request.
using System;
using Microsoft.AspNetCore.Builder;

var app = WebApplication.CreateBuilder (new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory }).Build ();
app.UseStaticFiles ();
app.Run ();
