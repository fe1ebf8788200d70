/*
 * Two JSON models share the keys "image" and "response". ResponseModel holds the image as a
 * System.Drawing.Image, while ActivityResponseModel keeps both values as strings.
 */
using Newtonsoft.Json;
using System.Drawing;

namespace ToolBarLib.Views
{
    public class ResponseModel
    {
        [JsonProperty("image")]
        public Image Image { get; set; }

        [JsonProperty("response")]
        public string Response { get; set; }


    }

    public class ActivityResponseModel
    {
        [JsonProperty("image")]
        public string ImageData { get; set; }

        [JsonProperty("response")]
        public string ResponseData { get; set; }
    }
}
