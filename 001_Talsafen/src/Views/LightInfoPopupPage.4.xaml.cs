using System;
using Talsafen.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Talsafen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LightInfoPopupPage : Rg.Plugins.Popup.Pages.PopupPage
	{
		/// <summary>
		/// Returns the first named element found in any name scope along the given values, checked
		/// in array order. Earlier entries shadow later ones with the same name. A null array,
		/// non-bindable entries or no match all give null.
		/// </summary>
		private static object FindReference(object[] values, string name)
		{
			if (values == null)
				return null;
			foreach (var value in values)
			{
				// Only bindable objects can carry a name scope, so other values in the chain are
				// skipped.
				if (value is BindableObject bindable)
				{
					// An object without a name scope yields null through the null-conditional call
					// and the search moves on.
					var found = NameScope.GetNameScope(bindable)?.FindByName(name);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		private sealed partial class aa
		{
			internal object LoadDataTemplate()
			{
				var entry = new FloatingPlaceholderEntry();
				// Each created entry gets its own name scope, so names inside one row cannot clash
				// with another row's or the page's.
				NameScope.SetNameScope(entry, new NameScope());
				entry.SetBinding(FloatingPlaceholderEntry.TextProperty, new Binding("Value"));
				entry.SetBinding(FloatingPlaceholderElement.PlaceholderProperty, new Binding("Label"));
				entry.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
				// Path "." binds the whole item, so the validation logic sees the full field
				// object rather than one property.
				entry.SetBinding(ValidatableElement.EnrollmentFieldProperty, new Binding("."));
				entry.SetBinding(ValidatableElement.ErrorTextProperty, new Binding("ErrorText"));
				entry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabled"));
				// The limit is read from the page's binding context through the PageLightInfo
				// name, not from the item, so all card rows share one maximum length. If the name
				// is not found, the binding gets a null source.
				entry.SetBinding(FloatingPlaceholderEntry.MaxLengthProperty, new Binding("BindingContext.MaxCardLength", source: FindReference(parentValues, "PageLightInfo")));
				// Numeric keyboard only limits the on-screen input; MaxLength above caps the
				// length.
				entry.SetValue(FloatingPlaceholderEntry.KeyboardProperty, Keyboard.Numeric);
				return entry;
			}
		}

		private sealed class ab
		{
			internal object[] parentValues;
			internal LightInfoPopupPage root;
			public ab()
			{
			}

			internal object LoadDataTemplate()
			{
				global::Xamarin.Forms.Xaml.StaticResourceExtension a;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(a = new global::Xamarin.Forms.Xaml.StaticResourceExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 91, 40);
				global::Xamarin.Forms.Xaml.BindingExtension b;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(b = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 91, 40);
				global::Xamarin.Forms.Xaml.BindingExtension c;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(c = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 92, 16);
				global::Xamarin.Forms.Xaml.BindingExtension e;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(e = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 93, 16);
				global::Xamarin.Forms.Xaml.BindingExtension f;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(f = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 94, 16);
				global::Xamarin.Forms.Xaml.BindingExtension l;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(l = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 95, 16);
				global::Xamarin.Forms.Xaml.BindingExtension m;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(m = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 96, 16);
				global::Talsafen.Controls.FloatingPlaceholderEntry n;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(n = new global::Talsafen.Controls.FloatingPlaceholderEntry()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 91, 6);
				global::Xamarin.Forms.Internals.NameScope o = new global::Xamarin.Forms.Internals.NameScope();
				global::Xamarin.Forms.Internals.NameScope.SetNameScope((BindableObject)n, (global::Xamarin.Forms.Internals.INameScope)o);
				a.Key = "PhoneNumberConverter";
				global::Xamarin.Forms.Xaml.StaticResourceExtension @in = a;
				global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider @is = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
				global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider me = @is;
				global::System.Type mg = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
				int p;
				// The array holds the binding extension first, then the entry, then the page's
				// parent chain, innermost first. Resource and name lookups walk it in that order,
				// so the two new items must stay at the front.
				object[] r = new object[(p = parentValues.Length) + 2];
				// Parents are copied from index 0 into slot 2 onward. For 3 parent values, r has
				// length 5 and they land in slots 2 to 4.
				global::System.Array.Copy((global::System.Array)parentValues, 0, (global::System.Array)r, 2, p);
				r[0] = b;
				r[1] = n;
				// Converter is named as the target property so the static resource extension knows
				// which member it is supplying a value for.
				global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider on = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(r, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Converter"), (global::Xamarin.Forms.Internals.INameScope)o);
				object s = on;
				me.Add(mg, (object)on);
				@is.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), s);
				global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider @or = @is;
				global::System.Type st = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
				global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver sw = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
				sw.Add("", "http://xamarin.com/schemas/2014/forms");
				sw.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
				sw.Add("mrt", "clr-namespace:Talsafen.Resx");
				sw.Add("effects", "clr-namespace:Talsafen.Effects");
				sw.Add("pages", "clr-namespace:Rg.Plugins.Popup.Pages;assembly=Rg.Plugins.Popup");
				sw.Add("animations", "clr-namespace:Rg.Plugins.Popup.Animations;assembly=Rg.Plugins.Popup");
				sw.Add("controls", "clr-namespace:Talsafen.Controls");
				sw.Add("selectors", "clr-namespace:Talsafen.DataTemplateSelectors");
				sw.Add("converters", "clr-namespace:Talsafen.Converters;assembly=Talsafen");
				sw.Add("f9p", "clr-namespace:Forms9Patch;assembly=Forms9Patch");
				// Prefixes without an assembly part resolve against the assembly that holds this
				// page.
				@or.Add(st, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver((global::System.Xml.IXmlNamespaceResolver)sw, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(LightInfoPopupPage.ab)).Assembly));
				// The XAML position is passed along so errors from the resource lookup point at
				// the markup that caused them.
				@is.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(91, 40)));
				object t = ((global::Xamarin.Forms.Xaml.IMarkupExtension)@in).ProvideValue((global::System.IServiceProvider)@is);
				// The converter must be on the binding extension before ProvideValue builds the
				// binding below. A converter set afterwards would not be carried into the binding
				// the entry gets.
				b.Converter = (global::Xamarin.Forms.IValueConverter)t;
				b.Path = "Value";
				// The binding extension gets no service provider because all it needs, path and
				// converter, is already set on it.
				global::Xamarin.Forms.BindingBase v = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)b).ProvideValue((global::System.IServiceProvider)null);
				n.SetBinding(global::Talsafen.Controls.FloatingPlaceholderEntry.TextProperty, v);
				c.Path = "Label";
				global::Xamarin.Forms.BindingBase x = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)c).ProvideValue((global::System.IServiceProvider)null);
				n.SetBinding(global::Talsafen.Controls.FloatingPlaceholderElement.PlaceholderProperty, x);
				e.Path = "IsVisible";
				global::Xamarin.Forms.BindingBase y = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)e).ProvideValue((global::System.IServiceProvider)null);
				n.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, y);
				f.Path = ".";
				global::Xamarin.Forms.BindingBase ac = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)f).ProvideValue((global::System.IServiceProvider)null);
				n.SetBinding(global::Talsafen.Controls.ValidatableElement.EnrollmentFieldProperty, ac);
				l.Path = "ErrorText";
				global::Xamarin.Forms.BindingBase @as = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)l).ProvideValue((global::System.IServiceProvider)null);
				n.SetBinding(global::Talsafen.Controls.ValidatableElement.ErrorTextProperty, @as);
				m.Path = "IsEnabled";
				global::Xamarin.Forms.BindingBase bb = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)m).ProvideValue((global::System.IServiceProvider)null);
				n.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, bb);
				// The phone field has a fixed limit of 12 characters, unlike the card number
				// field, whose limit is bound to the page.
				n.SetValue(global::Talsafen.Controls.FloatingPlaceholderEntry.MaxLengthProperty, 12);
				// Telephone is parsed from its string form with the invariant culture, so device
				// locale does not affect which keyboard is chosen.
				n.SetValue(global::Talsafen.Controls.FloatingPlaceholderEntry.KeyboardProperty, (object)new global::Xamarin.Forms.KeyboardTypeConverter().ConvertFromInvariantString("Telephone"));
				return n;
			}
		}

		private sealed class ad
		{
			internal object[] parentValues;
			internal LightInfoPopupPage root;
			public ad()
			{
			}

			internal object LoadDataTemplate()
			{
				global::Xamarin.Forms.Xaml.BindingExtension a;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(a = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 101, 39);
				global::Xamarin.Forms.Xaml.BindingExtension b;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(b = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 102, 15);
				global::Xamarin.Forms.Xaml.BindingExtension c;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(c = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 103, 15);
				global::Xamarin.Forms.Xaml.BindingExtension e;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(e = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 104, 15);
				global::Xamarin.Forms.Xaml.BindingExtension f;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(f = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 105, 15);
				global::Xamarin.Forms.Xaml.BindingExtension l;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(l = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 106, 15);
				global::Xamarin.Forms.Xaml.ReferenceExtension m;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(m = new global::Xamarin.Forms.Xaml.ReferenceExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 109, 15);
				global::Xamarin.Forms.Xaml.BindingExtension n;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(n = new global::Xamarin.Forms.Xaml.BindingExtension()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 109, 15);
				global::Talsafen.Controls.FloatingTitleDatePicker o;
				global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo((object)(o = new global::Talsafen.Controls.FloatingTitleDatePicker()), new global::System.Uri(@"Views/LightInfoPopupPage.xaml" + ";assembly=" + @"Talsafen", global::System.UriKind.RelativeOrAbsolute), 101, 6);
				global::Xamarin.Forms.Internals.NameScope p = new global::Xamarin.Forms.Internals.NameScope();
				// As with the entries, each picker gets its own name scope so row names stay
				// separate.
				global::Xamarin.Forms.Internals.NameScope.SetNameScope((BindableObject)o, (global::Xamarin.Forms.Internals.INameScope)p);
				a.Path = "Label";
				global::Xamarin.Forms.BindingBase r = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)a).ProvideValue((global::System.IServiceProvider)null);
				o.SetBinding(global::Talsafen.Controls.FloatingPlaceholderElement.PlaceholderProperty, r);
				b.Path = "Value";
				global::Xamarin.Forms.BindingBase s = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)b).ProvideValue((global::System.IServiceProvider)null);
				// Value must be convertible to a date for this binding; the same Value path feeds
				// a text field in the other templates.
				o.SetBinding(global::Talsafen.Controls.FloatingTitleDatePicker.DateProperty, s);
				c.Path = "IsVisible";
				global::Xamarin.Forms.BindingBase t = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)c).ProvideValue((global::System.IServiceProvider)null);
				o.SetBinding(global::Xamarin.Forms.VisualElement.IsVisibleProperty, t);
				e.Path = "IsEnabled";
				global::Xamarin.Forms.BindingBase v = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)e).ProvideValue((global::System.IServiceProvider)null);
				o.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, v);
				f.Path = ".";
				global::Xamarin.Forms.BindingBase x = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)f).ProvideValue((global::System.IServiceProvider)null);
				o.SetBinding(global::Talsafen.Controls.ValidatableElement.EnrollmentFieldProperty, x);
				l.Path = "ErrorText";
				global::Xamarin.Forms.BindingBase y = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)l).ProvideValue((global::System.IServiceProvider)null);
				o.SetBinding(global::Talsafen.Controls.ValidatableElement.ErrorTextProperty, y);
				// The title colour is fixed to black here and is not bound to the item.
				o.SetValue(global::Talsafen.Controls.FloatingPlaceholderElement.TitleTextColorProperty, (object)global::Xamarin.Forms.Color.Black);
				// The earliest date is a fixed tick count set on each picker, not bound, so
				// changing it means editing this constant.
				o.SetValue(global::Talsafen.Controls.FloatingTitleDatePicker.MinimumDateProperty, (object)new global::System.DateTime(608732928000000000L));
				m.Name = "PageLightInfo";
				global::Xamarin.Forms.Xaml.ReferenceExtension mg = m;
				global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider nv = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
				global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider on = nv;
				global::System.Type @or = typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget);
				int ac;
				// Same layout as the phone template: binding extension, date picker, then the
				// parent chain. The PageLightInfo name is found by walking outward from the
				// picker.
				object[] @as = new object[(ac = parentValues.Length) + 2];
				global::System.Array.Copy((global::System.Array)parentValues, 0, (global::System.Array)@as, 2, ac);
				@as[0] = n;
				@as[1] = o;
				// Source is named as the target property so the reference extension resolves
				// PageLightInfo as the value for the binding's Source.
				global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider sw = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(@as, (object)global::System.Reflection.RuntimeReflectionExtensions.GetRuntimeProperty(typeof(global::Xamarin.Forms.Xaml.BindingExtension), "Source"), (global::Xamarin.Forms.Internals.INameScope)p);
				object bb = sw;
				on.Add(@or, (object)sw);
				nv.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), bb);
				global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider vm = nv;
				global::System.Type @add = typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver);
				global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver @and = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
				@and.Add("", "http://xamarin.com/schemas/2014/forms");
				@and.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
				@and.Add("mrt", "clr-namespace:Talsafen.Resx");
				@and.Add("effects", "clr-namespace:Talsafen.Effects");
				@and.Add("pages", "clr-namespace:Rg.Plugins.Popup.Pages;assembly=Rg.Plugins.Popup");
				@and.Add("animations", "clr-namespace:Rg.Plugins.Popup.Animations;assembly=Rg.Plugins.Popup");
				@and.Add("controls", "clr-namespace:Talsafen.Controls");
				@and.Add("selectors", "clr-namespace:Talsafen.DataTemplateSelectors");
				@and.Add("converters", "clr-namespace:Talsafen.Converters;assembly=Talsafen");
				@and.Add("f9p", "clr-namespace:Forms9Patch;assembly=Forms9Patch");
				vm.Add(@add, (object)new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver((global::System.Xml.IXmlNamespaceResolver)@and, global::System.Reflection.IntrospectionExtensions.GetTypeInfo(typeof(LightInfoPopupPage.ad)).Assembly));
				nv.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), (object)new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new global::Xamarin.Forms.Xaml.XmlLineInfo(109, 15)));
				// The reference has to resolve before the binding is built. Source is read when
				// ProvideValue runs, so setting it later would have no effect on the picker.
				object by = ((global::Xamarin.Forms.Xaml.IMarkupExtension)mg).ProvideValue((global::System.IServiceProvider)nv);
				n.Source = by;
				// MaximumDate comes from the page's binding context, not from the list item. Every
				// row's picker shares the page's upper bound, while the item supplies the other
				// values.
				n.Path = "BindingContext.MaximumDate";
				global::Xamarin.Forms.BindingBase ci = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)n).ProvideValue((global::System.IServiceProvider)null);
				o.SetBinding(global::Talsafen.Controls.FloatingTitleDatePicker.MaximumDateProperty, ci);
				return o;
			}
		}

		private sealed partial class ae
		{
			internal object[] parentValues;
			internal LightInfoPopupPage root;
			public ae()
			{
			}
		}
	}
}
