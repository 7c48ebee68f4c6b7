/*
 * Searches any sequence linearly for a unit or power type, returning on the first match; an empty
 * sequence gives false.
 */
using System.Collections.Generic;

public static class ArrayExtensions
{
 public static bool Contains(this IEnumerable<UnitType> types, UnitType wantedType)
 {
  foreach (var type in types)
   if (type == wantedType)
    return true;
  return false;
 }

 public static bool Contains(this IEnumerable<PowerType> types, PowerType wantedType)
 {
  foreach (var type in types)
   if (type == wantedType)
    return true;
  return false;
 }
}
