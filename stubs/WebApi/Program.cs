// Stand-in for the app's web service, whose real server can't be had here: it serves the routes
// the app calls on localhost, with its data in memory, loaded at start from seed.json (users and
// the product catalogue). The stock is one for all users.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Lanvenia.Forms.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace WebApi;

public record User(string Email, string Password, string FirstName, string LastName, string Cargo, int RoleId);

public record Catalogo(string Codigo, string Nombre, string ImagenCompleta, decimal Valorunitario, string UnidadMedida);

public record Seed(List<User> Users, List<Catalogo> Productos);

public record Dated<T>(T Item, DateTime Fecha);

public record EmailRequest(string Email);

public class Store
{
    public Seed Seed { get; } = JsonSerializer.Deserialize<Seed>(
        File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")), new JsonSerializerOptions { ReadCommentHandling = JsonCommentHandling.Skip });
    public HashSet<string> Tokens { get; } = new();
    public List<Dated<MateriaPrima>> MateriasPrimas { get; } = new();
    public List<ProductoTerminado> ProductosTerminados { get; } = new();
    public List<Dated<SalidaPTAPP>> Salidas { get; } = new();

    public User FindUser(string email) => Seed.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// What entered less what left of each code, with the name, unit and price that price gives.
    /// </summary>
    public List<InventarioPt> Inventario(string tipo, IEnumerable<(string Codigo, float Cantidad)> entradas, Func<string, (string Nombre, string UnidadMedida, decimal Valorunitario)> price) =>
        entradas.GroupBy(e => e.Codigo).Select(g =>
        {
            var (nombre, unidad, valor) = price(g.Key);
            var cantidad = g.Sum(e => e.Cantidad) - Salidas.Where(s => s.Item.Tipo == tipo && s.Item.Codigo == g.Key).Sum(s => s.Item.Cantidad);
            return new InventarioPt { Codigo = g.Key, Nombre = nombre, UnidadMedida = unidad, Valorunitario = valor, Cantidad = cantidad, TotalDinero = (decimal)cantidad * valor };
        }).ToList();

    public List<InventarioPt> InventarioMateriaPrima() => Inventario("Materia Prima", MateriasPrimas.Select(m => (m.Item.Codigo, m.Item.Cantidad)), codigo =>
    {
        var ultima = MateriasPrimas.Last(m => m.Item.Codigo == codigo).Item;
        return (ultima.Nombre, ultima.UnidadMedida, ultima.ValorUnitario);
    });

    public List<InventarioPt> InventarioProductosTerminados() => Inventario("Producto Terminado", ProductosTerminados.Select(p => (p.Codigo, (float)p.Cantidad)), codigo =>
    {
        var producto = Seed.Productos.FirstOrDefault(p => p.Codigo == codigo);
        return (producto?.Nombre ?? ProductosTerminados.Last(p => p.Codigo == codigo).Nombre, producto?.UnidadMedida, producto?.Valorunitario ?? 0);
    });
}

public static class Server
{
    public const string DefaultUrl = "http://localhost:5080";

    public static void Main(string[] args) => Build(args).Run();

    /// <summary>
    /// Listens on the "urls" setting (--urls or ASPNETCORE_URLS), else on DefaultUrl, the address
    /// that the app's resources name.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.UseUrls(builder.Configuration["urls"] ?? DefaultUrl);
        var app = builder.Build();
        var store = new Store();
        IResult Locked(Func<IResult> handler)
        {
            lock (store)
            {
                return handler();
            }
        }
        IResult ForUser(string email, Func<IResult> handler) =>
            Locked(() => store.FindUser(email) == null ? Results.NotFound("Usuario no encontrado.") : handler());

        app.MapGet("/", () => "Lanvenia");
        app.MapPost("/Account/CreateToken", (TokenRequest request) => Locked(() =>
        {
            var user = store.FindUser(request.Username);
            if (user == null || user.Password != request.Password)
            {
                return Results.BadRequest("Email o contraseña incorrectos.");
            }
            var token = new TokenResponse { Token = Guid.NewGuid().ToString("N"), Expiration = DateTime.UtcNow.AddDays(7) };
            store.Tokens.Add(token.Token);
            return Results.Ok(token);
        }));
        app.MapPost("/api/Owners/GetOwnerByEmail", (HttpRequest http, EmailRequest request) => Locked(() =>
        {
            var authorization = http.Headers.Authorization.ToString().Split(' ');
            if (authorization.Length != 2 || !authorization[0].Equals("bearer", StringComparison.OrdinalIgnoreCase) || !store.Tokens.Contains(authorization[1]))
            {
                return Results.Unauthorized();
            }
            var user = store.FindUser(request.Email);
            return user == null
                ? Results.NotFound("Usuario no encontrado.")
                : Results.Ok(new OwnerResponse { Email = user.Email, FirstName = user.FirstName, LastName = user.LastName, Cargo = user.Cargo, RoleId = user.RoleId });
        }));
        app.MapGet("/lanvenia/api/Productoes", () => Locked(() => Results.Ok(store.Seed.Productos)));
        app.MapPost("/api/MateriaPrimas", (MateriaPrima materiaPrima) => Locked(() =>
        {
            store.MateriasPrimas.Add(new Dated<MateriaPrima>(materiaPrima, DateTime.Now));
            return Results.Ok(materiaPrima);
        }));
        app.MapPost("/api/ProductoTerminadoes", (ProductoTerminado productoTerminado) => Locked(() =>
        {
            store.ProductosTerminados.Add(productoTerminado);
            return Results.Ok(productoTerminado);
        }));
        app.MapPost("/api/MateriaPrimas/GetListInventarioMateriaPrima", (EmailRequest request) =>
            ForUser(request.Email, () => Results.Ok(store.InventarioMateriaPrima())));
        app.MapPost("/api/ProductoTerminadoes/GetListInventarioProductosTerminados", (EmailRequest request) =>
            ForUser(request.Email, () => Results.Ok(store.InventarioProductosTerminados())));
        app.MapPost("/api/Salidas/PostSalidaPT", (SalidaPTAPP salida) => ForUser(salida.Email, () =>
        {
            var stock = salida.Tipo == "Materia Prima" ? store.InventarioMateriaPrima() : store.InventarioProductosTerminados();
            var registro = stock.FirstOrDefault(i => i.Codigo == salida.Codigo);
            if (registro == null)
            {
                return Results.BadRequest($"No hay registro de {salida.Tipo} con el código {salida.Codigo}.");
            }
            salida.Nombre = registro.Nombre;
            store.Salidas.Add(new Dated<SalidaPTAPP>(salida, DateTime.Now));
            return Results.Text($"Salida de {salida.Cantidad} {registro.UnidadMedida} de {registro.Nombre} registrada.");
        }));
        app.MapPost("/api/Registros/PostRegistros", (RegistroConsulta consulta) => ForUser(consulta.Email, () =>
        {
            bool SameDay(DateTime fecha) => fecha.ToLocalTime().Date == consulta.FechaIngreso.Date;
            IEnumerable<SalidaPTAPP> Salidas(string tipo) => store.Salidas.Where(s => s.Item.Tipo == tipo && SameDay(s.Fecha)).Select(s => s.Item);
            return consulta.TipodeBusqueda switch
            {
                "RBPTS" => Results.Ok(Salidas("Producto Terminado")),
                "RBMTS" => Results.Ok(Salidas("Materia Prima")),
                "RBPTE" => Results.Ok(store.ProductosTerminados.Where(p => SameDay(p.FechaIngreso))),
                "RBMTE" => Results.Ok(store.MateriasPrimas.Where(m => SameDay(m.Fecha)).Select(m => m.Item)),
                _ => Results.BadRequest($"Tipo de búsqueda desconocido: {consulta.TipodeBusqueda}.")
            };
        }));
        return app;
    }
}
