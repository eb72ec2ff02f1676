// Stand-in for I2 Localization's Localize component (namespace I2.Loc): on a text object, it shows the
// current language's translation of its term in the TextMeshProUGUI on the same object, with the
// {[NAME]} parameters filled from a LocalizationParamsManager there (parameters without a value stay
// as written). An empty or unknown term leaves the text as it is. Localises on enable, on SetTerm and
// when the language changes.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        string mTerm = "";

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        /// <summary>Sets the term and localises at once, also while the object is inactive.</summary>
        public void SetTerm(string primary)
        {
            mTerm = primary ?? "";
            OnLocalize(true);
        }

        void OnEnable() { OnLocalize(); }

        public void OnLocalize(bool Force = false)
        {
            if (!Force && !isActiveAndEnabled)
                return;
            string translation = LocalizationManager.GetTranslation(mTerm);
            if (translation == null)
                return;
            LocalizationParamsManager[] parameters = GetComponents<LocalizationParamsManager>();
            if (parameters.Length > 0)
                translation = parameters[0].Apply(translation);
            TMPro.TextMeshProUGUI label = GetComponent<TMPro.TextMeshProUGUI>();
            if (label != null && label.text != translation)
                label.text = translation;
        }
    }
}
