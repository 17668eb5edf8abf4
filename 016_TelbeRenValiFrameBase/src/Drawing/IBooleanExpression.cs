/*
 * Describes a boolean expression over named inputs that is evaluated from a name-to-value map and
 * can be printed per language.
 */
using System.Collections.Generic;
using TelbeRen.ValiFrame.Log2;

namespace TelbeRen.ValiFrame.Base.Drawing
{
  public interface IBooleanExpression
  {
    ICollection<string> GetNames();
    bool Evaluate(IDictionary<string, bool> values);
    string ToString(string language);
  }
}
