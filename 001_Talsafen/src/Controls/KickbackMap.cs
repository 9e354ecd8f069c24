/*
 * Mirrors the bound KickbackPins into the map's own Pins collection. Each time the bound
 * collection is replaced or raises CollectionChanged, Pins is cleared and refilled from it in
 * order. On replacement the handler moves from the old collection to the new one, so only the
 * current collection can trigger a refill. SelectedPin and UpdateLocationsCommand are stored
 * bindable values for other code to read and write.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Talsafen.Controls
{
    /// <summary>
    /// Map that shows the bound KickbackPins, exposes the tapped pin as SelectedPin, and holds the
    /// UpdateLocationsCommand that its renderer runs when the visible region changes enough.
    /// </summary>
    public class KickbackMap : Map
    {
        /// <summary>
        /// Both values are cast with "as", so a collection without INotifyCollectionChanged, such
        /// as an array, is copied once and not watched afterwards.
        /// </summary>
        public static readonly BindableProperty KickbackPinsProperty = BindableProperty.Create(nameof(KickbackPins), typeof(IEnumerable<Pin>), typeof(KickbackMap),
            propertyChanged: (b, o, n) => ((KickbackMap)b).OnKickbackPinsChanged(o as INotifyCollectionChanged, n as INotifyCollectionChanged));
        /// <summary>
        /// TwoWay, so a pin set here flows back to the binding source.
        /// </summary>
        public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(nameof(SelectedPin), typeof(Pin), typeof(KickbackMap), null, BindingMode.TwoWay);
        public static readonly BindableProperty UpdateLocationsCommandProperty = BindableProperty.Create(nameof(UpdateLocationsCommand), typeof(ICommand), typeof(KickbackMap));

        public IEnumerable<Pin> KickbackPins { get => (IEnumerable<Pin>)GetValue(KickbackPinsProperty); set => SetValue(KickbackPinsProperty, value); }
        public Pin SelectedPin { get => (Pin)GetValue(SelectedPinProperty); set => SetValue(SelectedPinProperty, value); }
        public ICommand UpdateLocationsCommand { get => (ICommand)GetValue(UpdateLocationsCommandProperty); set => SetValue(UpdateLocationsCommandProperty, value); }

        void OnKickbackPinsChanged(INotifyCollectionChanged oldPins, INotifyCollectionChanged newPins)
        {
            // Unhooking the old collection stops it from refilling this map after it has been
            // replaced.
            if (oldPins != null)
                oldPins.CollectionChanged -= OnPinsCollectionChanged;
            if (newPins != null)
                newPins.CollectionChanged += OnPinsCollectionChanged;
            SyncPins();
        }

        void OnPinsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => SyncPins();

        void SyncPins()
        {
            // Every change, whatever its kind, clears and re-adds all pins. For example, 50 pins
            // plus one more added gives a Clear followed by 51 Add calls.
            Pins.Clear();
            // A null KickbackPins leaves the map with no pins.
            foreach (var pin in KickbackPins ?? new Pin[0])
                Pins.Add(pin);
        }
    }
}
