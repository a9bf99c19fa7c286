// Stand-in for SharePoint's web part base class (the host is not rebuilt). It keeps the subclass's
// [Personalizable] properties between requests in the site's App_Data/<web part ID>.txt, one Name=Value
// line each: loaded when the part is initialised, before its events run, and saved when the page
// unloads if a value changed or SetPersonalizationDirty() was called.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : Panel, INamingContainer
    {
        private Dictionary<string, string> _loaded = new Dictionary<string, string>();
        private bool _dirty;

        protected void SetPersonalizationDirty()
        {
            _dirty = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (File.Exists(StorePath))
            {
                foreach (string line in File.ReadAllLines(StorePath))
                {
                    int separator = line.IndexOf('=');
                    PropertyInfo property = separator > 0 ? PersonalizableProperties().FirstOrDefault(p => p.Name == line.Substring(0, separator)) : null;
                    if (property != null)
                    {
                        property.SetValue(this, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(line.Substring(separator + 1)), null);
                    }
                }
            }

            _loaded = CurrentValues();
        }

        protected override void OnUnload(EventArgs e)
        {
            Dictionary<string, string> values = CurrentValues();
            if (_dirty || values.Any(pair => _loaded[pair.Key] != pair.Value))
            {
                File.WriteAllLines(StorePath, values.Select(pair => pair.Key + "=" + pair.Value).ToArray());
            }

            base.OnUnload(e);
        }

        private string StorePath
        {
            get { return Context.Server.MapPath("~/App_Data/" + ID + ".txt"); }
        }

        private IEnumerable<PropertyInfo> PersonalizableProperties()
        {
            return GetType().GetProperties().Where(p => p.IsDefined(typeof(PersonalizableAttribute), true));
        }

        private Dictionary<string, string> CurrentValues()
        {
            return PersonalizableProperties().ToDictionary(
                p => p.Name, p => TypeDescriptor.GetConverter(p.PropertyType).ConvertToInvariantString(p.GetValue(this, null)));
        }
    }
}
