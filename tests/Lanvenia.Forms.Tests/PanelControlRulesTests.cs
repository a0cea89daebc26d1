/*
 * Checks how PanelControlViewModel turns the owner JSON held in Settings.Owner into a display
 * name, job title, role name and six section switches, one case per role id and job title.
 */
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Lanvenia.Forms.ViewModels;
using Newtonsoft.Json;
using Xunit;

namespace Lanvenia.Forms.Tests
{
    public class PanelControlRulesTests
    {
        /// <summary>
        /// Sections, in order: Ingreso, Inventario, Materia Prima, Salida, Ventas, Registros.
        /// </summary>
        [Theory]
        [InlineData(1, "Gerente", "Propietario", "111111")]
        [InlineData(2, "Operario", "Obrero", "100100")]
        [InlineData(2, "Administrativo", "Obrero", "100110")]
        [InlineData(1, "Ventas", "Propietario", "100110")]
        [InlineData(2, "Operario Jefe", "Obrero", "100110")]
        [InlineData(1, "Operario", "Propietario", "111111")]
        [InlineData(3, "Operario", "", "000000")]
        public void SectionsFollowRoleAndJobTitle(int roleId, string cargo, string rol, string sections)
        {
            var owner = new OwnerResponse { Email = "a@b.c", FirstName = "Ana", LastName = "Mora", Cargo = cargo, RoleId = roleId };
            // The view model reads its owner from this shared setting, so the setting is written
            // before the constructor runs.
            Settings.Owner = JsonConvert.SerializeObject(owner);

            var panel = new PanelControlViewModel(null);

            Assert.Equal(("Ana Mora", cargo, rol), (panel.NombreU, panel.CargoU, panel.RolU));
            var enabled = new[] { panel.IsEnableIngreso, panel.IsEnableInventario, panel.IsEnableMateriaPrima, panel.IsEnableSalida, panel.IsEnableVentas, panel.IsEnableRegistros };
            // Each switch becomes 1 or 0 in section order. Role 1 with Ventas gives 100110, the
            // same as role 2 with Administrativo. Role 3 gets 000000 and an empty role name.
            Assert.Equal(sections, string.Concat(System.Array.ConvertAll(enabled, e => e ? "1" : "0")));
        }
    }
}
