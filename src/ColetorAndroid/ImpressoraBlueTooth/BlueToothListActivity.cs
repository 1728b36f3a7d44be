/*
 * Lets the user pick a paired Bluetooth device and returns its MAC address to the caller. When
 * Bluetooth is off, OnStart asks the system to enable it with request code 999. OnActivityResult
 * then loads the list on Ok or closes with Canceled; when Bluetooth is already on, the list loads
 * at once. A tapped row is returned as the "BlueTooth" extra with Result.Ok.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using System.Collections.Generic;

namespace ColetorAndroid.ImpressoraBlueTooth
{
    [Activity(Label = "Parear Impressora", Theme = "@style/Theme.Dialog", ConfigurationChanges = ConfigChanges.KeyboardHidden)]
    public class BlueToothListActivity : Activity
    {
        private ListView devices;
        private ArrayAdapter<BlueToothModel> adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.BlueToothList);

            devices = FindViewById<ListView>(Resource.Id.devicelist);
            devices.ItemClick += Devices_ItemClick;
        }

        private void Devices_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // adapter is set by CarregaDevices, which runs before any row exists to tap.
            var blue = adapter.GetItem(e.Position);

            var intent = new Android.Content.Intent();
            intent.PutExtra("BlueTooth", blue.EnderecoMac);
            SetResult(Result.Ok, intent);
            Finish();
        }

        protected override void OnStart()
        {
            base.OnStart();

            if (!Android.Bluetooth.BluetoothAdapter.DefaultAdapter.IsEnabled)
            {
                var enableAdapter = new Android.Content.Intent(Android.Bluetooth.BluetoothAdapter.ActionRequestEnable);
                StartActivityForResult(enableAdapter, 999);
            }
            else
                CarregaDevices();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == 999)
            {
                // Result codes other than Ok and Canceled leave the dialog open with no list.
                if (resultCode == Result.Ok)
                    CarregaDevices();
                else if (resultCode == Result.Canceled)
                {
                    SetResult(Result.Canceled);
                    Finish();
                }
            }
        }

        private void CarregaDevices()
        {
            // GetDeviceList returns null when it had to request permissions; the empty list keeps
            // the screen empty instead of failing.
            var blues = ImpresoraBlueTooth.GetDeviceList(this) ?? new List<BlueToothModel>();

            adapter = new ArrayAdapter<BlueToothModel>(this, Android.Resource.Layout.SimpleListItemActivated1, blues);
            devices.Adapter = adapter;
        }
    }
}
