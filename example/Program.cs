// Plays the host program's part: places the photo-gallery element, draws it, shows its property
// tab and grid, loads it from a page file and, on closing, saves and exports it.
// Usage: Example.exe page-file [--mobile]
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LMHypKernelWrp10;
using LMServicePhotogallery;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        // The page file is the first argument that is not the flag, so the flag may come before or
        // after it; with no such argument First throws and no window opens.
        string pagePath = args.First(a => a != "--mobile");
        CLMKernel kernel = new CLMKernel { jQueryMobileVersion = args.Contains("--mobile") };
        CLMObject wrapper = new CLMObject(kernel) { objectname = "photogallery1", dllname = "LMServicePhotogallery" };
        OBJServicePhotogallery element = new OBJServicePhotogallery();
        element.Init(wrapper);
        // The default size is written into the wrapper, and from then on the wrapper's w and h
        // size the canvas, every Draw and the exported frame, so this must come before the canvas
        // is built.
        element.GetDefaultWH(ref wrapper.w, ref wrapper.h);
        // A page file that does not exist yet is not loaded: the element keeps what Init gave it
        // and the file is created on closing.
        if (File.Exists(pagePath)) element.Load(new KernFileIO.KernFileIO(pagePath));

        Form window = new Form { Text = element.GetPresetName(), Width = 900, Height = 420 };
        // The extra 20 pixels leave a 10-pixel margin on each side of the element, which Draw
        // places at 10, 10.
        Panel canvas = new Panel { Dock = DockStyle.Left, Width = wrapper.w + 20 };
        canvas.Paint += (sender, e) => element.Draw(e.Graphics, 10, 10, wrapper.w, wrapper.h);
        // BeginInvoke posts the repaint to the canvas's own thread, so a kernel event raised on
        // any thread can ask for it; the element name is ignored and any change repaints the whole
        // canvas.
        Action<string> redraw = name => canvas.BeginInvoke(new Action(canvas.Invalidate));
        kernel.PropertyChanged += redraw;
        kernel.SizeChanged += redraw;

        TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        TabPage tabPage = new TabPage(element.GetPresetName());
        tabs.TabPages.Add(tabPage);
        element.ShowTabElement(tabPage);
        TabPage gridPage = new TabPage("Properties");
        gridPage.Controls.Add(new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = element.GetPropertyClass() });
        tabs.TabPages.Add(gridPage);
        window.Controls.Add(tabs);
        window.Controls.Add(canvas);

        window.FormClosed += (sender, e) =>
        {
            // KernFileIO appends each line to the file, so the old file is deleted first;
            // otherwise the new save would follow the old content.
            File.Delete(pagePath);
            element.Save(new KernFileIO.KernFileIO(pagePath));
            string htmlPath = Path.ChangeExtension(pagePath, ".html");
            File.Delete(htmlPath);
            KernFileIO.KernFileIO html = new KernFileIO.KernFileIO(htmlPath);
            int tab = 0;
            // The three exports write, in this order, the CSS rule, the layout div and the
            // registration script line into the one HTML file.
            element.ExportCSSObject(html, "", "", "", 0, true, 10, 10, wrapper.w, wrapper.h);
            element.ExportHTMLLayoutObjectPre(html, "", "", "", "", ref tab);
            // The base parameter is the element name in single quotes, so on a desktop page the
            // registration reads LMObjects[objindex++] = LMDiv('photogallery1');.
            element.ExportToDHTML(html, "", "'" + wrapper.objectname + "'");
            element.Destroy();
        };
        Application.Run(window);
    }
}
