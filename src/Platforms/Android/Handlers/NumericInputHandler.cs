using AndroidX.AppCompat.Widget;
using SOLDETRO.Controls;
using Microsoft.Maui.Handlers;
using Android.InputMethodServices;

namespace SOLDETRO.Platforms.Android.Handlers
{
    public class NumericInputHandler : EntryHandler
    {
        protected override AppCompatEditText CreatePlatformView()
        {
            var editText = base.CreatePlatformView();
            ConfigureNativeInput(editText, (NumericInput)VirtualView);
            return editText;
        }
        private void ConfigureNativeInput(AppCompatEditText editText, NumericInput entry)
        {
            editText.InputType = global::Android.Text.InputTypes.ClassNumber;

            if (entry.AllowNegative)
            {
                editText.InputType |= global::Android.Text.InputTypes.NumberFlagSigned;
            }

            if (entry.AllowFraction)
            {
                editText.InputType |= global::Android.Text.InputTypes.NumberFlagDecimal;
                editText.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance("0123456789.,");
            }
        }

        public static void MapAllowNegative(NumericInputHandler handler, NumericInput entry)
        {
            handler.ConfigureNativeInput(handler.PlatformView, entry);
        }
        public static void MapAllowFraction(NumericInputHandler handler, NumericInput entry)
        {
            handler.ConfigureNativeInput(handler.PlatformView, entry);
        }
    }
}
