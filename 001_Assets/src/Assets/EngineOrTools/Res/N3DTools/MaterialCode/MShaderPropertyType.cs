// The kind of a material property in the app's material JSON (as the editor's shader property types: colour, vector, float, range, texture).
public enum MShaderPropertyType
{
    /// <summary>
    /// Declared order fixes the values: Color is 0 through TexEnv at 4.
    /// </summary>
    Color,
    Vector,
    Float,
    Range,
    TexEnv,
}
