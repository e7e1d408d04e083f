/*
 * Builds an HTML page that draws a PDF with pdf.js. The constructor base64-encodes the PDF bytes,
 * puts them into a script template, and sets the base URL to the folder that the relative script
 * path resolves against.
 */
using Xamarin.Forms;

namespace _TALLEMEX.UI.Controls
{
    public class PdfWebViewSource : HtmlWebViewSource
    {
        /// <summary>
        /// The script decodes the embedded base64 with atob and loads the document. It then appends
        /// one canvas per page, in page order, and scales each page to the viewer's current width.
        /// </summary>
        public string BaseHtml = @"
<style>
    .pdf-page-canvas {
        display: block;
    }
</style>

<script type=""text/javascript"" src=""pdf.js""></script>

<script>
	var pdfData = atob('BASE64PDF');
    var thePdf = null;

    pdfjsLib.getDocument({data: pdfData}).promise.then(function(pdf) {
        thePdf = pdf;
        viewer = document.getElementById('pdf-viewer');

        for(page = 1; page <= pdf.numPages; page++) {
            canvas = document.createElement('canvas');    
            canvas.className = 'pdf-page-canvas';         
            viewer.appendChild(canvas);            
            renderPage(page, canvas);
        }
    });

    function renderPage(pageNumber, canvas) {
        thePdf.getPage(pageNumber).then(function(page) {
            viewport = page.getViewport(viewer.clientWidth / page.getViewport(1.0).width);
            canvas.height = viewport.height;
            canvas.width = viewport.width;
            page.render({ canvasContext: canvas.getContext('2d'), viewport: viewport});
        });
    }
</script>

<div id=""pdf-viewer""></div>
";
        public PdfWebViewSource(byte[] pdfByteArray)
        {
            var encodedStr = System.Convert.ToBase64String(pdfByteArray);
            BaseUrl = "file:///android_asset/pdfjs/build/";
            // Base64 output uses only letters, digits, plus, slash and equals signs, so it cannot
            // close the quoted JavaScript string it replaces.
            Html = BaseHtml.Replace("BASE64PDF", encodedStr);
        }
    }
}
