/*
 * Lets the user choose an image from the file picker or the camera, shows a preview, and posts it
 * as multipart form data to the web API along with the stored username. The browse handler saves
 * the chosen stream and path in fields and relabels the upload button, and the upload method later
 * reads those fields. The upload button doubles as a close button: its text decides whether a
 * click uploads or pops the modal, so each step's label change steers what the next click does.
 * Results and errors from the background upload are shown on the main thread.
 */
using ECommerceApp.Libraries;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Toast;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ECommerceApp.Views
{
    public partial class PhotoUpload : ContentPage
    {
        /// <summary>
        /// Shared by every upload from this page; its timeout is set in UploadFile before each
        /// post.
        /// </summary>
        HttpClient client = new HttpClient();
        /// <summary>
        /// Null until cmdBrowse_Clicked stores a picked file or photo; UploadFile sends it as the
        /// multipart file part.
        /// </summary>
        StreamContent fileStream;
        string uploaded_filename;

        public PhotoUpload()
        {
            InitializeComponent();

            // The page opens in the Close state, so a click before any image is chosen just
            // dismisses the modal.
            cmdUploadPhoto.BackgroundColor = Color.Red;
            cmdUploadPhoto.Text = "Close";
        }

        async void cmdUploadPhoto_Clicked(object sender, EventArgs e)
        {
            // The label is the mode switch: any text other than "Close", such as "Upload File"
            // after a selection, starts an upload.
            if (cmdUploadPhoto.Text != "Close")
            {
                // The loading dialog stays up while the upload is awaited and is hidden when the
                // using block disposes it.
                using (Acr.UserDialogs.UserDialogs.Instance.Loading("Loading Photo...", null, null, true))
                {
                    await UploadFile();
                }
            }
            else
            {
                await Navigation.PopModalAsync();
            }
        }

        private async Task UploadFile()
        {
            // The username comes from preferences, with "-" used when none is stored.
            string url = MobileConfig.GetWebAddress() + "mobile_api.aspx?data=PhotoUpload&username=" + Preferences.Get("username", "-");

            client.Timeout = TimeSpan.FromMinutes(5);

            // The request runs on a worker thread and blocks on .Result there, so every UI change
            // inside is posted back to the main thread.
            await Task.Run(() =>
            {
                try
                {

                    var formData = new MultipartFormDataContent();
                    formData.Headers.ContentType.MediaType = "multipart/form-data";

                    // Add file as stream content 
                    formData.Add(fileStream, "filename", uploaded_filename);

                    // Here, formData is the multipart form content you want to send along with the request.
                    var response = client.PostAsync(url, formData).Result;

                    // A non-success status throws here and is handled by the catch below, which
                    // shows the exception message.
                    response.EnsureSuccessStatusCode();

                    if (response.IsSuccessStatusCode)
                    {
                        var content = response.Content.ReadAsStringAsync().Result;
                        formData.Dispose();

                        // On success, the server's reply text appears in the toast, and the button
                        // returns to Close so the next click dismisses the page.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            CrossToastPopUp.Current.ShowToastSuccess("Upload Complete. " + content, Plugin.Toast.Abstractions.ToastLength.Short);

                            cmdUploadPhoto.Text = "Close";
                            cmdUploadPhoto.BackgroundColor = Color.Red;

                        });

                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert("Error!  " + response, null, null);

                            cmdUploadPhoto.Text = "Upload Content";
                            cmdUploadPhoto.BackgroundColor = Color.Green;
                            cmdSelectPhoto.IsEnabled = false;

                        });

                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from building, sending or reading the request are shown as an
                    // alert, and the button labels are left unchanged.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Alert("Error!  " + ex.Message, null, null);

                    });
                }


            });


        }

        async void cmdBrowse_Clicked(object sender, EventArgs e)
        {
            // The action sheet returns the label of the tapped button, which is matched by exact
            // string below.
            string action = await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync(
              "Profile Photo", // Title
              "Cancel", // Cancel Button label
              null, // Destructive (optional)           
              default(System.Threading.CancellationToken),
              "From Gallery",
              "Take Photo");

            if (action == "From Gallery")
            {
                try
                {

                 var file = await CrossFilePicker.Current.PickFile(); 

                    // A cancelled pick returns null and leaves the current selection unchanged.
                    if(file == null)
                        return;

                    var fileName = file.FilePath;

                    // update screen
                    CrossToastPopUp.Current.ShowToastSuccess("File name chosen: " + fileName, Plugin.Toast.Abstractions.ToastLength.Short);
                    // The file path serves both as the form's filename and as the preview source.
                    fileStream = new StreamContent(file.GetStream());
                    uploaded_filename = fileName;
                    img_myphoto.Source = ImageSource.FromFile(fileName);
                    // Switching the label out of "Close" arms the upload, and hiding the select
                    // button allows one choice per page visit.
                    cmdUploadPhoto.Text = "Upload File";
                    cmdSelectPhoto.IsVisible = false;
                    cmdUploadPhoto.BackgroundColor = Color.Black;


                }
                catch (Exception ex)
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Exception choosing file: " + ex.ToString(), null, null);
                }

            }
            else if (action == "Take Photo")
            {
                try
                {
                    // The photo may be cropped and is saved without metadata.
                    var mediaOptions = new Plugin.Media.Abstractions.StoreCameraMediaOptions
                    {
                        Name = "MyPhoto.jpg",
                        AllowCropping = true,
                        SaveMetaData = false
                    };

                    var selectedImageFile = await CrossMedia.Current.TakePhotoAsync(mediaOptions);

                    // Null means the camera was dismissed without a photo.
                    if (selectedImageFile == null)
                        return;

                    fileStream = new StreamContent(selectedImageFile.GetStream());
                    uploaded_filename = selectedImageFile.Path;
                    img_myphoto.Source = ImageSource.FromFile(selectedImageFile.Path);
                    cmdUploadPhoto.Text = "Upload File";
                    cmdSelectPhoto.IsVisible = false;
                    cmdUploadPhoto.BackgroundColor = Color.Black;
                }
                catch (Exception ex)
                {
                    Acr.UserDialogs.UserDialogs.Instance.Alert("Exception taking photo: " + ex.Message, null, null);
                }
            }


        }


    }
}
