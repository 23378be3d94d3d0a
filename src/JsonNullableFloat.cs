/// <summary>
/// Keeps a nullable float in a plain serializable float field, using -999 to mark null in both
/// conversion directions.
/// </summary>
[System.Serializable]
public struct JsonNullableFloat
{
    public float value;

    public static implicit operator float? (JsonNullableFloat fl)
    {
        // A real stored value of exactly -999 also reads back as null.
        if (fl.value == -999)
        {
            return null;
        }

        return fl.value;
    }

    public static implicit operator JsonNullableFloat(float? fl)
    {
        JsonNullableFloat jfl = new JsonNullableFloat();

        if (fl != null)
        {
            jfl.value = fl.Value;
        }
        else
        {
            jfl.value = -999;
        }

        return jfl;
    }
}
