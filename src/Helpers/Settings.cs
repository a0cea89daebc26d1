using Plugin.Settings;

namespace Lanvenia.Forms.Helpers
{
    /// <summary>
    /// Values kept between app starts: the signed-in owner and token as JSON, the stock item shown
    /// in the popup, and whether the last sign-in asked to be remembered.
    /// </summary>
    public static class Settings
    {
        public static string Owner
        {
            get => CrossSettings.Current.GetValueOrDefault(nameof(Owner), string.Empty);
            set => CrossSettings.Current.AddOrUpdateValue(nameof(Owner), value);
        }

        public static string Token
        {
            get => CrossSettings.Current.GetValueOrDefault(nameof(Token), string.Empty);
            set => CrossSettings.Current.AddOrUpdateValue(nameof(Token), value);
        }

        public static string ProductoPT
        {
            get => CrossSettings.Current.GetValueOrDefault(nameof(ProductoPT), string.Empty);
            set => CrossSettings.Current.AddOrUpdateValue(nameof(ProductoPT), value);
        }

        public static bool IsRemembered
        {
            get => CrossSettings.Current.GetValueOrDefault(nameof(IsRemembered), false);
            set => CrossSettings.Current.AddOrUpdateValue(nameof(IsRemembered), value);
        }
    }
}
