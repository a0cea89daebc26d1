/*
 * Seeds stock and movement records through AppSession.Post, then checks how the Inventario and
 * Registros sections show them. Inventario lists finished products and raw materials on two tabs,
 * with a detail popup for each row. Registros filters one day's records through a two-step choice
 * of kind and direction, and each pair corresponds to a code such as RBPTS.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lanvenia.Forms.Models;
using Xunit;

namespace Lanvenia.Forms.Tests
{
    [Collection("App")]
    public class StockAndRecordsTests
    {
        /// <summary>
        /// Six GUID hex digits fixed per class load. They keep this run's codes and responsable
        /// tags apart from earlier records.
        /// </summary>
        private static readonly string Unique = Guid.NewGuid().ToString("N").Substring(0, 6);

        [Fact]
        public async Task StockListsBothKindsAndThePopupShowsAnItem()
        {
            var codigo = "MD-" + Unique;
            await AppSession.Post("/MateriaPrimas", new MateriaPrima { Codigo = codigo, Nombre = "Levadura " + Unique, Cantidad = 4, UnidadMedida = "Gramos", ValorUnitario = 1.5m });
            await AppSession.Post("/ProductoTerminadoes", new ProductoTerminado { Codigo = "PT001", Nombre = "Mermelada de fresa", Cantidad = 2, FechaIngreso = DateTime.UtcNow });
            // The expected quantity and total come from the server after the post, since PT001 may
            // already hold stock.
            var mermelada = await AppSession.Stock(false, "PT001");

            using var app = AppSession.OpenSection("Inventario");
            Assert.Contains("tabs: [1 P. Terminado]  2 M.PRIMA", app.Screen);
            Assert.Contains($"Row: Mermelada de fresa | PT001 | {mermelada.Cantidad} Frasco", app.Screen);

            app.Tap("Row: Mermelada de fresa");
            Assert.StartsWith("== Popup", app.Page);
            Assert.Contains("Label: PT001", app.Screen);
            // The popup formats the quantity with N2 and money with C in the current culture, so
            // the expectations use the same format strings.
            Assert.Contains($"Label: {mermelada.Cantidad:N2} Frasco", app.Screen);
            Assert.Contains($"Label: {4500m:C}", app.Screen);
            Assert.Contains($"Label: {mermelada.TotalDinero:C}", app.Screen);
            app.Tap("[Ok]");
            Assert.StartsWith("== InventarioTabbedPage", app.Page);

            app.Do("tab 2");
            Assert.Contains($"Row: Levadura {Unique} | {codigo} | 4 Gramos", app.Screen);
        }

        [Fact]
        public async Task RecordsShowTheDaysListOfTheKindChosen()
        {
            var codigo = "MR-" + Unique;
            // Each record's Responsable carries its search code plus Unique, so a record can be
            // found by that text alone.
            await AppSession.Post("/MateriaPrimas", new MateriaPrima { Codigo = codigo, Nombre = "Sal", Cantidad = 9, UnidadMedida = "Kg", Responsable = "RBMTE-" + Unique });
            await AppSession.Post("/ProductoTerminadoes", new ProductoTerminado { Codigo = "PT002", Nombre = "Salsa de tomate", Cantidad = 4, Responsable = "RBPTE-" + Unique, FechaIngreso = DateTime.UtcNow });
            await AppSession.Post("/Salidas/PostSalidaPT", new SalidaPTAPP { Codigo = codigo, Cantidad = 1, Tipo = "Materia Prima", Email = AppSession.Propietario, Responsable = "RBMTS-" + Unique });
            await AppSession.Post("/Salidas/PostSalidaPT", new SalidaPTAPP { Codigo = "PT002", Cantidad = 1, Tipo = "Producto Terminado", Email = AppSession.Propietario, Responsable = "RBPTS-" + Unique });
            var codes = new[] { "RBPTS", "RBPTE", "RBMTS", "RBMTE" };

            using var app = AppSession.OpenSection("Registros");
            app.Type("DatePicker", DateTime.Today.ToString("yyyy-MM-dd"));
            foreach (var code in codes)
            {
                app.Tap("[Tipo de Busqueda]");
                // Kind and then direction pick the code: Producto Termiando with Salida is RBPTS,
                // and Materia Prima with Entrada is RBMTE. Only the matching tag may appear on
                // screen.
                app.Do(code.StartsWith("RBPT") ? "Registro Producto Termiando" : "Registro Materia Prima");
                app.Do(code.EndsWith("S") ? "Salida" : "Entrada");
                Assert.Contains("Row: ", app.Line(code + "-" + Unique));
                Assert.All(codes.Where(c => c != code), other => Assert.DoesNotContain(other + "-" + Unique, app.Screen));
            }

            var shown = app.Screen;
            app.Tap("[Tipo de Busqueda]");
            app.Do("Registro Producto Termiando");
            // Cancelling at the direction step leaves the list exactly as it was.
            app.Do("Cancelar");
            Assert.Equal(shown, app.Screen);
        }
    }
}
