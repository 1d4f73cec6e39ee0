/// <summary>
/// Maps numeric codes to error text; codes 101 and 5 give templates with a {0} slot to fill.
/// </summary>
public class Msg10
{
    public static string Num(long i)
    {
        switch (i)
        {
            case 100: return "Expression is empty.";
            case 101: return "Missing a matching {0}.";
            case 102: return "n/a: missing an operator ";
            case 103: return "n/a: not all rows have the same number of columns.";
            case 5: return "Found an unknown or illegal token: {0}";
            // Any code not listed above lands here.
            default: return "Unknown error.";
        }
    }
}
