/*
 * Lists diff operation kinds: Deleted, Set, None and TypeMismatch for compared values.
 */
using System.Text.Json;

namespace GARTETO.Types;

public enum DiffOp { Deleted, Set, None, TypeMismatch }
