/*
 * A date picker whose date may be unset: NullableDate null shows no date (grade and tenure dates
 * that a teacher has not got yet).
 */
namespace SOLDETRO;

public class MyDatePicker : DatePicker
{
    public DateTime? NullableDate
    {
        get => Date;
        set => Date = value;
    }
}
