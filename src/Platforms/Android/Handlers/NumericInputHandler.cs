/*
 * Customises MAUI's Android Entry so that a NumericInput shows a numeric keyboard, optionally with
 * a sign and a decimal separator. The native view is configured once when it is created, and again
 * whenever AllowNegative or AllowFraction changes, through the extra mapper entries.
 */
using AndroidX.AppCompat.Widget;
using SOLDETRO.Controls;
using Microsoft.Maui.Handlers;
using Android.InputMethodServices;

namespace SOLDETRO.Platforms.Android.Handlers
{
    public class NumericInputHandler : EntryHandler
    {
        /// <summary>
        /// Built from the base Mapper, so every standard Entry mapping still runs, with the two
        /// extra properties added on top.
        /// </summary>
        public static PropertyMapper<NumericInput, NumericInputHandler> NumericMapper = new(Mapper)
        {
            [nameof(NumericInput.AllowNegative)] = MapAllowNegative,
            [nameof(NumericInput.AllowFraction)] = MapAllowFraction
        };

        public NumericInputHandler() : base(NumericMapper) { }

        protected override object CreatePlatformView()
        {
            // MAUI's Android Entry view is an AppCompatEditText, so this cast holds for the base
            // result.
            var editText = (AppCompatEditText)base.CreatePlatformView();
            ConfigureNativeInput(editText, (NumericInput)VirtualView);
            return editText;
        }
        private void ConfigureNativeInput(AppCompatEditText editText, NumericInput entry)
        {
            // Assigning instead of OR-ing resets the flags on each call, so both properties are
            // applied again together and turning one off drops its flag. Example: with both set,
            // InputType is ClassNumber | NumberFlagSigned | NumberFlagDecimal.
            editText.InputType = global::Android.Text.InputTypes.ClassNumber;

            if (entry.AllowNegative)
            {
                editText.InputType |= global::Android.Text.InputTypes.NumberFlagSigned;
            }

            if (entry.AllowFraction)
            {
                editText.InputType |= global::Android.Text.InputTypes.NumberFlagDecimal;
                // Only these characters can be typed, and both "." and "," count as separators.
                // When AllowFraction is false, the key listener is left as it was.
                editText.KeyListener = global::Android.Text.Method.DigitsKeyListener.GetInstance(entry.AllowNegative ? "-0123456789.," : "0123456789.,");
            }
        }

        /// <summary>
        /// Both mappers call the same routine because ConfigureNativeInput reads both properties at
        /// once.
        /// </summary>
        public static void MapAllowNegative(NumericInputHandler handler, NumericInput entry)
        {
            handler.ConfigureNativeInput((AppCompatEditText)handler.PlatformView, entry);
        }
        public static void MapAllowFraction(NumericInputHandler handler, NumericInput entry)
        {
            handler.ConfigureNativeInput((AppCompatEditText)handler.PlatformView, entry);
        }
    }
}
