/*
 * A class-level attribute that holds a title, a label and an R value. It can be set directly or
 * copied from the attribute on a given type, and it formats these as text.
 */
namespace CYVENIA {
  [System.AttributeUsage(System.AttributeTargets.Class)]
  public class Descriptor : System.Attribute {
    readonly string title;
    readonly string label;
    public string Title { get { return title; } }
    public string Label { get { return label; } }
    public string R { get { return r; } }
    /// <summary>
    /// Stays "X" unless the three-argument constructor sets it or the type-based constructor copies
    /// another value.
    /// </summary>
    readonly string r = "X";
    public Descriptor(string title, string label) {
      this.title = title;
      this.label = label;
    }
    public Descriptor(string title, string label, string r) {
      this.title = title;
      this.label = label;
      this.r = r;
    }
    public Descriptor(System.Type type)
    {
      // A type without this attribute gives null here, which leads to the ArgumentException below.
      Descriptor descriptor = (Descriptor)System.Attribute.
        GetCustomAttribute(type, typeof(Descriptor));
      if (descriptor != null)
      {
        this.title = descriptor.title;
        this.label = descriptor.label;
        this.r = descriptor.r;
      }
      else
      {
        throw new System.ArgumentException
          ("The Type does not contain Descriptor Attribute");
      }
    }
    /// <summary>
    /// A non-empty name takes the label's place, e.g. "Port" and "A" give "Port A". A null or empty
    /// name falls back to ToString().
    /// </summary>
    public string ToString(string name) {
      if (name != null && name.Length > 0) {
        return string.Format("{0} {1}", title, name);
      } else {
        return ToString();
      }
    }
    /// <summary>
    /// For example, title "Port" with label "COM" gives "Port (COM)". A null or empty label gives
    /// just "Port".
    /// </summary>
    public override string ToString() {
      return title + ((label == null || label.Length <= 0) ? "" :
        string.Format(" ({0})", label));
    }
  }
}
