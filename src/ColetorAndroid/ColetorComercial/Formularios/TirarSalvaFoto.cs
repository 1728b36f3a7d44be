/*
 * Activity that takes a camera photo or picks one from the gallery, previews it corrected for EXIF
 * rotation, and saves it. The image is stored as PNG bytes in the Canhoto column of tbNotaEmitida
 * for note cdNota of the current branch. cdNota, the bitmap and a MediaStore uri reserved for the
 * camera's output are stored by OnSaveInstanceState in Global.ObjsIntent, under the keys OnCreate
 * reads with Rotinas.Get_IntentGlobal. Request code 0 marks a camera capture and 1 a gallery pick,
 * and OnActivityResult branches on that split. Saving and cancelling both open EscanearCanhoto and
 * close this screen.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Graphics;
using Android.Content;
using Android.Provider;
using Android.Net;
using Android.Media;
using ColetorAndroid.Util;
using ColetorAndroid.Base;
using System.Data.SqlClient;
using System.Data;
using ColetorAndroid.Dal;
using System.IO;
using Android.Runtime;
using ColetorAndroid.Enumeradores;
namespace ColetorAndroid.ColetorComercial.Formularios
{
    [Activity(Label = "Tirar/Escolher Foto", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TirarSalvaFoto : BaseActivity
    {
        private Button btnTirarFoto;
        private Button btnEscolhe;
        private Button btnSalvar;
        private Button btnCancela;
        private ImageView imageViewFoto;
        /// <summary>
        /// Stays null until restored or loaded, and Salvar does nothing while it is null.
        /// </summary>
        private Bitmap fotoBitmap;
        /// <summary>
        /// MediaStore entry reserved for the camera to write into; it is deleted on cancel and
        /// replaced after a failed load.
        /// </summary>
        private Android.Net.Uri uri;
        private int cdNota;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.TirarSalvaFoto);

            btnSalvar = FindViewById<Button>(Resource.Id.btnSalvar);
            btnEscolhe = FindViewById<Button>(Resource.Id.btnEscolhe);
            btnCancela = FindViewById<Button>(Resource.Id.btnCancela);
            btnTirarFoto = FindViewById<Button>(Resource.Id.btnTirarFoto);
            imageViewFoto = FindViewById<ImageView>(Resource.Id.imageViewFoto);

            btnSalvar.Click += BtnSalvar_Click;
            btnEscolhe.Click += new EventHandler(btnEscolhe_Click);
            btnCancela.Click += new EventHandler(btnCancela_Click);
            btnTirarFoto.Click += new EventHandler(BtnTirarFoto_Click);

            // Keys "cdNota", "foto" and "uri" match those OnSaveInstanceState stores, with 0 and
            // null as fallbacks when nothing was stored.
            cdNota = (int)Rotinas.Get_IntentGlobal("cdNota", 0);
            fotoBitmap = (Bitmap)Rotinas.Get_IntentGlobal("foto", null);
            // A null bitmap leaves the preview empty.
            imageViewFoto.SetImageBitmap(fotoBitmap);

            uri = (Android.Net.Uri)Rotinas.Get_IntentGlobal("uri", null);
            // Inserting empty ContentValues reserves a new external image entry whose uri the
            // camera will fill.
            if (uri == null)
                uri = ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, new ContentValues());
        }
        private void BtnTirarFoto_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(MediaStore.ActionImageCapture);
            // ExtraOutput makes the camera write the full-size image to the reserved uri instead
            // of returning a thumbnail, so the result is read from uri, not from the returned
            // Intent.
            intent.PutExtra(MediaStore.ExtraOutput, uri);
            StartActivityForResult(intent, 0);
        }
        private void btnEscolhe_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
            // The chosen image's uri comes back in the result Intent's Data, and the reserved uri
            // stays untouched.
            StartActivityForResult(intent, 1);
        }
        private void btnCancela_Click(object sender, EventArgs e)
        {
            // Removes the reserved entry so a cancelled session leaves no blank image behind.
            ContentResolver.Delete(uri, null, null);
            StartActivity(typeof(EscanearCanhoto));
            Finish();
        }
        private void BtnSalvar_Click(object sender, EventArgs e)
        {
            if (fotoBitmap != null)
            {
                using (var stream = new MemoryStream())
                {
                    // PNG keeps the image lossless, and the whole byte array becomes the column
                    // value.
                    fotoBitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                    // Paired with CommitSQL on success and with RollBackSQL on any exception
                    // below.
                    Dados.TransSQL();
                    try
                    {
                        string sql = 
                            "UPDATE tbNotaEmitida " +
                            "   SET Canhoto = @Canhoto " +
                            " WHERE cdPessoaFilial = @cdPessoaFilial " +
                            "   AND cdNotaEmitida  = @cdNotaEmitida ";
                        // Only the branch and note codes select the row. The Canhoto parameter has
                        // no DbType, so SqlClient infers its type from the byte array.
                        SqlParameter[] pParams =
                        {
                            new SqlParameter {ParameterName = "@cdPessoaFilial", Value = Banco.CdEmpresaFilial, DbType = DbType.Int32},
                            new SqlParameter {ParameterName = "@cdNotaEmitida", Value = cdNota, DbType = DbType.Int32},
                            new SqlParameter {ParameterName = "@Canhoto", Value = stream.ToArray()}
                        };

                        Dados.ComandoSQL(sql, pParams);
                        Dados.CommitSQL();
                        Toast.MakeText(this, "Imagem salva com sucesso!", ToastLength.Long).Show();

                        // Leaves the screen only after the commit; on failure the user stays here
                        // and can retry.
                        StartActivity(typeof(EscanearCanhoto));
                        Finish();
                    }
                    catch (Exception)
                    {
                        Dados.RollBackSQL();
                        Toast.MakeText(this, "Imagem falhou ao salvar!", ToastLength.Long).Show();
                    }
                }
            }
        }
        /// <summary>
        /// Ignores cancelled results. The image is decoded first and then rotated; a rotation
        /// failure still shows the unrotated image, while a load failure deletes the reserved uri
        /// and reserves a fresh one for the next capture.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok && uri != null)
            {
                try
                {
                    // Carrega a imagem
                    if (requestCode == 0) // Tirar foto
                        using (var foto = ContentResolver.OpenInputStream(uri)) fotoBitmap = BitmapFactory.DecodeStream(foto);
                    else if (requestCode == 1) // Escolher foto
                        using (var foto = ContentResolver.OpenInputStream(data.Data)) fotoBitmap = BitmapFactory.DecodeStream(foto);

                    // Rotaciona a imagem
                    try
                    {
                        // EXIF is read from a second stream because the first one was consumed by
                        // decoding.
                        ExifInterface ei = null;
                        if (requestCode == 0) // Tirar foto
                            using (var foto = ContentResolver.OpenInputStream(uri)) ei = new ExifInterface(foto);
                        else if (requestCode == 1) // Escolher foto
                            using (var foto = ContentResolver.OpenInputStream(data.Data)) ei = new ExifInterface(foto);

                        // A missing tag defaults to Normal and leaves the identity matrix, so
                        // CreateBitmap copies the image unchanged. Rotate90 turns the image 90
                        // degrees and swaps its width and height.
                        int orientation = ei.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
                        Matrix matrix = new Matrix();
                        if (orientation == (int)Orientation.Rotate90)
                            matrix.PostRotate(90);
                        else if (orientation == (int)Orientation.Rotate180)
                            matrix.PostRotate(180);
                        else if (orientation == (int)Orientation.Rotate270)
                            matrix.PostRotate(270);
                        fotoBitmap = Bitmap.CreateBitmap(fotoBitmap, 0, 0, fotoBitmap.Width, fotoBitmap.Height, matrix, true);
                    }
                    catch (Exception ex)
                    {
                        Toast.MakeText(this, "Não foi possível rotacionar a foto: " + ex.Message, ToastLength.Long).Show();
                    }

                    // Joga na tela
                    imageViewFoto.SetImageBitmap(fotoBitmap);
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, "Erro ao carregar a foto: " + ex.Message, ToastLength.Long).Show();
                    ContentResolver.Delete(uri, null, null);
                    uri = ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, new ContentValues());
                }

            }
        }

        /// <summary>
        /// Stores the bitmap, uri and cdNota in Global.ObjsIntent so OnCreate can restore them.
        /// </summary>
        protected override async void OnSaveInstanceState(Bundle outState)
        {
            try
            {
                // A new dictionary replaces whatever Global.ObjsIntent held, and outState itself
                // receives none of these values.
                var objsGlobal = new Dictionary<string, object>();
                objsGlobal.Add("foto", fotoBitmap);
                objsGlobal.Add("uri", uri);
                objsGlobal.Add("cdNota", cdNota);
                Global.ObjsIntent = objsGlobal;
                base.OnSaveInstanceState(outState);
            }
            catch (Exception ex)
            {
                // Being async void, the method returns to the lifecycle at this await, before the
                // error dialog closes.
                await Rotinas.ShowDialog(this, ex.Message, ShowDialogResult.OK, ShowDialogResult.NONE, "Coletor");
            }
        }
    }
}
