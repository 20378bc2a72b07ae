using System.Collections.Generic;

namespace Constants
{
    /// <summary>
    /// A titled group of control rows shown together in the help panel.
    /// </summary>
    public class ControlCategory
    {
        public string _categoryName;
        public List<ActionKeyPairing> _controlsForCategory;

        public ControlCategory(string categoryName, List<ActionKeyPairing> controls)
        {
            _categoryName = categoryName;
            _controlsForCategory = controls;
        }
    }
}
