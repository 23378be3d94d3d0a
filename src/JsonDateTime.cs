/*
 * Wraps a DateTime as a serializable long holding its UTC file time, and converts implicitly in
 * both directions.
 */
using System;

[Serializable]
public struct JsonDateTime
{
    public long value;

    public static implicit operator DateTime(JsonDateTime jdt)
    {
        return DateTime.FromFileTimeUtc(jdt.value);
    }

    public static implicit operator JsonDateTime(DateTime dt)
    {
        // Any date before year 2000 is stored as 1 January 2000.
        if(dt.Year < 2000)
        {
            dt = new DateTime(2000, 1, 1);
        }

        return new JsonDateTime { value = dt.ToFileTimeUtc() };
    }
}
