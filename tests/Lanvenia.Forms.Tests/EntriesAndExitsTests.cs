/*
 * Drives the app through its stock-moving sections (Ingreso, Materia Prima, Salida, Ventas) and
 * checks each posting against the stock read back with AppSession.Stock, whose first argument is
 * true for raw-material codes and false for finished-product codes. Each test opens a section,
 * types into fields, taps buttons, reads alert text from the screen and dismisses it with Do. Each
 * successful posting is expected to return to PanelControl. xUnit runs tests of the "App"
 * collection one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.Services;
using Xunit;

namespace Lanvenia.Forms.Tests
{
    [Collection("App")]
    public class EntriesAndExitsTests
    {
        /// <summary>
        /// Six hex digits of a new GUID, fixed once per class load, so every test here shares one
        /// suffix. Adding it to codes and names gives each run its own raw-material records.
        /// </summary>
        private static readonly string Unique = Guid.NewGuid().ToString("N").Substring(0, 6);

        [Fact]
        public async Task IngresoPostsAFinishedProductThatCountsInStock()
        {
            // Reads PT002's stock before posting; ?? 0 counts a product with no stock entry as
            // zero, so the later check before + 3 still holds.
            var before = (await AppSession.Stock(false, "PT002"))?.Cantidad ?? 0;
            using var app = AppSession.OpenSection("Ingreso");
            Assert.Contains("1) Mermelada de fresa, 2) Salsa de tomate, 3) Galletas de avena", app.Line("Picker"));

            app.Type("Picker", "Salsa de tomate");
            Assert.Contains("PT002", app.Line("«Codigo»"));
            Assert.Contains("Image: salsa_tomate.png", app.Screen);
            app.Tap("[Ingresar]");
            // Tapping Ingresar with an empty quantity shows an error alert, which Do dismisses
            // before the quantity is typed.
            Assert.Contains("** Error: Ingresa una cantidad.", app.Screen);
            app.Do("Aceptar");
            app.Type("«Cantidad»", "3");
            app.Tap("[Ingresar]");
            Assert.Contains("** Ingreso: Registro realizado.", app.Screen);
            app.Do("Aceptar");

            Assert.StartsWith("== PanelControl", app.Page);
            Assert.Equal(before + 3, (await AppSession.Stock(false, "PT002")).Cantidad);
        }

        [Fact]
        public async Task MaterialPostsARawMaterialThatCountsInStock()
        {
            var codigo = "MP-" + Unique;
            using var app = AppSession.OpenSection("Materia Prima");
            app.Type("«Codigo»", codigo);
            app.Type("«Nombre»", "Azúcar " + Unique);
            app.Tap("[Ingresar]");
            // With a code and name typed but no unit picked, the first warning is about the unit,
            // ahead of any number check.
            Assert.Contains("** Atención: Seleccione una unidad de medida.", app.Screen);
            app.Do("Aceptar");
            app.Type("Picker", "Kg");
            // Left blank, each number stays 0 and is asked for in turn.
            foreach (var (field, value, alert) in new[] { ("«Unidades»", "10", "Ingrese las unidades."), ("«Presentacion»", "50", "Ingrese una presentación."), ("«Precio»", "2.5", "Ingrese un precio unitario.") })
            {
                // Each pass taps Ingresar once, expects the alert for the first blank number,
                // dismisses it and fills that field. The tuple order therefore has to match the
                // order in which the form asks.
                app.Tap("[Ingresar]");
                Assert.Contains("** Error: " + alert, app.Screen);
                app.Do("Aceptar");
                app.Type(field, value);
            }
            app.Tap("[Ingresar]");
            Assert.Contains("** Ingreso: Registro realizado.", app.Screen);
            app.Do("Aceptar");

            Assert.StartsWith("== PanelControl", app.Page);
            var stock = await AppSession.Stock(true, codigo);
            // The total is quantity times unit price: 10 × 2.5 = 25. The presentation of 50 does
            // not enter it.
            Assert.Equal((10f, "Kg", 2.5m, 25m), (stock.Cantidad, stock.UnidadMedida, stock.Valorunitario, stock.TotalDinero));
        }

        [Fact]
        public async Task SalidaAddsGramsAsThousandthsAndTheStockFalls()
        {
            var codigo = "MS-" + Unique;
            // Seeds 10 Kg of a new raw material through the API, giving Salida something to draw
            // from.
            await AppSession.Post("/MateriaPrimas", new MateriaPrima { Codigo = codigo, Nombre = "Harina " + Unique, Cantidad = 10, UnidadMedida = "Kg", ValorUnitario = 2 });
            using var app = AppSession.OpenSection("Salida", AppSession.Operario);
            app.Type("Picker", "Harina " + Unique);
            Assert.Contains(codigo, app.Line("«Codigo»"));
            Assert.Contains("Kg", app.Line("«Unidad de Medida»"));
            app.Type("Entry «»", "2");

            // Turning the switch on prompts for grams or ml. Cancelling leaves no value, so
            // Ingresar is refused, and afterwards the switch reads off.
            app.Tap("Switch");
            Assert.Contains("** Atención: Ingrese una cantidad(ml o g).", app.Screen);
            app.Do("Cancel");
            app.Tap("[Ingresar]");
            Assert.Contains("Si está activo gramos o ml por favor asigne un valor.", app.Screen);
            app.Do("Aceptar");
            Assert.Contains("Switch: off", app.Line("Switch"));

            app.Tap("Switch");
            // The 250 g are added to the 2 Kg as thousandths: 2 + 250 / 1000 = 2.25 Kg, leaving 10
            // − 2.25 = 7.75 Kg in stock.
            app.Do("250");
            app.Tap("[Ingresar]");
            Assert.Contains($"** Ingreso: Salida de 2.25 Kg de Harina {Unique} registrada.", app.Screen);
            app.Do("Aceptar");

            Assert.StartsWith("== PanelControl", app.Page);
            Assert.Equal(7.75f, (await AppSession.Stock(true, codigo)).Cantidad);
        }

        [Fact]
        public async Task VentaPostsTheSaleWithItsPhotoAndReturn()
        {
            // Posts 5 units of PT003 first, so the sale of 2 has stock. The before value is read
            // after this post.
            await AppSession.Post("/ProductoTerminadoes", new ProductoTerminado { Codigo = "PT003", Nombre = "Galletas de avena", Cantidad = 5, FechaIngreso = DateTime.UtcNow });
            var before = (await AppSession.Stock(false, "PT003")).Cantidad;
            var photo = Path.GetTempFileName();
            File.WriteAllBytes(photo, new byte[] { 1, 2, 3, 4 });
            // PLUGIN_MEDIA_PHOTO points at a four-byte temp file. After the gallery option is
            // chosen, the screen shows an image from a stream, and those bytes are checked on the
            // stored sale. The finally block clears the variable even when an assertion fails.
            Environment.SetEnvironmentVariable("PLUGIN_MEDIA_PHOTO", photo);
            try
            {
                using var app = AppSession.OpenSection("Ventas");
                app.Type("Picker", "Galletas de avena");
                Assert.Contains("PT003", app.Line("«Codigo»"));
                app.Type("Entry «»", "2");
                app.Tap("[Foto]");
                app.Do("Caleria");
                Assert.Contains("Image: (stream)", app.Screen);
                app.Tap("Switch");
                Assert.Contains("** Atención: Ingrese un % de Perdida.", app.Screen);
                // A non-numeric loss percentage is taken by the prompt but refused on Ingresar.
                // Tapping the switch again asks anew, and 12.5 is accepted.
                app.Do("doce");
                app.Tap("[Ingresar]");
                Assert.Contains("asigne un porcentaje de perdida.", app.Screen);
                app.Do("Aceptar");
                app.Tap("Switch");
                app.Do("12.5");
                app.Tap("[Ingresar]");
                Assert.Contains("** Ingreso: Salida de 2 Paquete de Galletas de avena registrada.", app.Screen);
                app.Do("Aceptar");
                Assert.StartsWith("== PanelControl", app.Page);
            }
            finally
            {
                Environment.SetEnvironmentVariable("PLUGIN_MEDIA_PHOTO", null);
            }

            Assert.Equal(before - 2, (await AppSession.Stock(false, "PT003")).Cantidad);
            // Queries today's finished-product exits (RBPTS) for the owner account. It takes the
            // last PT003 row, this sale, to check the stored photo bytes, the 12.5 loss, the
            // return flag set by the switch, and the responsable.
            var records = await new ApiService().PostRegistros(ServerFixture.UrlApi, "api", "/Registros/PostRegistros",
                new RegistroConsulta { Email = AppSession.Propietario, FechaIngreso = DateTime.Today, TipodeBusqueda = "RBPTS" });
            var sale = ((List<SalidaPTAPP>)records.Result).Last(s => s.Codigo == "PT003");
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, sale.ImageArray);
            Assert.Equal((12.5, true, "Laura Vega"), (sale.Porcentajedeperdida, sale.Retorno, sale.Responsable));
        }
    }
}
