namespace GARTETO.Types;

/// <summary>
/// Ein Unterschied zwischen zwei Dokumenten an einem Feld (Pfad).
/// </summary>
public record Difference(string FieldName, string? Value1, string? Value2, DiffOp DiffOp);
