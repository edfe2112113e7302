/*
 * An Entry for numbers: AllowFraction lets a decimal separator in, AllowNegative a sign. The
 * platform handler (NumericInputHandler) turns them into the keyboard's accepted keys.
 */
namespace SOLDETRO.Controls;

public class NumericInput : Entry
{
    public static readonly BindableProperty AllowNegativeProperty =
        BindableProperty.Create(nameof(AllowNegative), typeof(bool), typeof(NumericInput), false);

    public static readonly BindableProperty AllowFractionProperty =
        BindableProperty.Create(nameof(AllowFraction), typeof(bool), typeof(NumericInput), false);

    public bool AllowNegative
    {
        get => (bool)GetValue(AllowNegativeProperty);
        set => SetValue(AllowNegativeProperty, value);
    }

    public bool AllowFraction
    {
        get => (bool)GetValue(AllowFractionProperty);
        set => SetValue(AllowFractionProperty, value);
    }
}
