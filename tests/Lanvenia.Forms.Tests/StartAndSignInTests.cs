/*
 * Covers start, sign-in, panel navigation and sign-out through AppSession, checking both the
 * screen text and what Settings keeps afterwards. A new AppSession opens on Login, and SignIn
 * moves to PanelControl. Start reopens the app, so each test can see whether a sign-in was
 * remembered.
 */
using Lanvenia.Forms.Helpers;
using Lanvenia.Forms.Models;
using Newtonsoft.Json;
using Xunit;

namespace Lanvenia.Forms.Tests
{
    [Collection("App")]
    public class StartAndSignInTests
    {
        [Fact]
        public void StartOpensLoginThenThePanelOnceASignInIsRemembered()
        {
            using var app = new AppSession();
            Assert.StartsWith("== Login", app.Page);
            // The remember switch starts on. After a sign-in with it on, Start opens the panel
            // rather than Login.
            Assert.Contains("Switch: on", app.Line("Switch"));

            app.SignIn(AppSession.Operario);
            app.Start();

            Assert.StartsWith("== PanelControl", app.Page);
        }

        [Fact]
        public void SignInShowsTheOwnerAndSavesIt()
        {
            using var app = new AppSession();
            app.Tap("[Ingresar]");
            Assert.Contains("** Error: Ingresa un Email.", app.Screen);
            app.Do("Aceptar");
            // After the empty-email error is dismissed, the Ingresar button is enabled again.
            Assert.DoesNotContain("(disabled)", app.Line("[Ingresar]"));

            app.Type("«Email»", AppSession.Operario);
            app.Type("«Contraseña»", "otra");
            app.Tap("[Ingresar]");
            Assert.Contains("** Error: Email o contraseña incorrectos", app.Screen);
            app.Do("Aceptar");
            // A wrong password clears the password field but keeps the email. TrimEnd drops a
            // trailing carriage return, so an empty value ends the line right after the label.
            Assert.EndsWith("«Contraseña»: ", app.Line("«Contraseña»").TrimEnd('\r'));
            Assert.Contains(AppSession.Operario, app.Line("«Email»"));

            app.SignIn(AppSession.Operario);

            Assert.Contains("Label: Mario Rojas", app.Screen);
            Assert.Contains("Label: Operario", app.Screen);
            Assert.Contains("Label: Obrero", app.Screen);
            // Sign-in stores the owner and the token as JSON in Settings, which are read back
            // here.
            var saved = JsonConvert.DeserializeObject<OwnerResponse>(Settings.Owner);
            Assert.Equal((AppSession.Operario, "Operario", 2), (saved.Email, saved.Cargo, saved.RoleId));
            Assert.False(string.IsNullOrEmpty(JsonConvert.DeserializeObject<TokenResponse>(Settings.Token).Token));
        }

        [Fact]
        public void ThePanelOpensTheSectionsTheRoleMayUse()
        {
            using (var owner = new AppSession())
            {
                owner.SignIn(AppSession.Propietario);
                // Section labels differ from page names: Materia Prima opens Material, and
                // Inventario opens InventarioTabbedPage. Back returns to the panel after each one.
                foreach (var (section, page) in new[] { ("Ingreso", "Ingreso"), ("Inventario", "InventarioTabbedPage"), ("Materia Prima", "Material"), ("Salida", "Salida"), ("Ventas", "Venta"), ("Registros", "Registros") })
                {
                    owner.Tap("| " + section);
                    Assert.StartsWith("== " + page + ":", owner.Page);
                    owner.Do("back");
                    Assert.StartsWith("== PanelControl", owner.Page);
                }
            }

            using var worker = AppSession.OpenSection("Salida", AppSession.Operario);
            Assert.StartsWith("== Salida", worker.Page);
            worker.Do("back");
            // For the Operario account, Inventario is disabled, and tapping it leaves the panel in
            // place.
            Assert.Contains("(disabled)", worker.Line("| Inventario"));
            worker.Tap("| Inventario");
            Assert.StartsWith("== PanelControl", worker.Page);
        }

        [Fact]
        public void SignOutAsksThenGoesBackToLoginForGood()
        {
            using var app = new AppSession();
            app.SignIn(AppSession.Operario);

            app.Tap("[Cerrar Sesión]");
            Assert.Contains("** Atención: Desea cerrar sesión?", app.Screen);
            app.Do("No");
            Assert.StartsWith("== PanelControl", app.Page);

            app.Tap("[Cerrar Sesión]");
            // Confirming sign-out clears IsRemembered, so a restart stays on Login.
            app.Do("Si");
            Assert.StartsWith("== Login", app.Page);
            Assert.False(Settings.IsRemembered);
            app.Start();
            Assert.StartsWith("== Login", app.Page);
        }
    }
}
