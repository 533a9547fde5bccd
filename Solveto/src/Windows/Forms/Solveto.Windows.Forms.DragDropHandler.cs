/*
 * Attaches to a Windows Forms control and turns its drag-enter, drag-over and drop events into a
 * DragDropFiles event carrying FileInfo objects for dropped file paths. Setting TargetControl
 * unhooks the three handlers from the old control and hooks them to the new one, and disposal sets
 * it to null so they are removed. Each event goes through ProcessData, which resets the effect to
 * None. It then lets DragDropFiles subscribers choose an effect, with a preview flag set for enter
 * and over. Failing that, it reads a "UniformResourceLocator" stream and logs the trimmed URL.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Solveto.Windows.Forms
{
    public class DragDropHandler : Component
    {
        #region Constructor

        public DragDropHandler()
        {
            InitializeComponent();
        }

        public DragDropHandler(IContainer container)
        {
            // Adding to the container makes it dispose this component with the others; a null
            // container throws NullReferenceException.
            container.Add(this);
            InitializeComponent();
        }

        #endregion Constructor

        #region Component

        private IContainer components;

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TargetControl = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion Component

        private Control _TargetControl;

        public Control TargetControl
        {
            get { return _TargetControl; }
            set
            {
                Control o = _TargetControl;
                // Setting the same control again returns early, so its events are not unhooked and
                // rehooked.
                if (o == value)
                {
                    return;
                }
                AddHandlers(o, true);
                _TargetControl = value;
                AddHandlers(value, false);
            }
        }

        private void AddHandlers(Control c, bool remove)
        {
            if (c == null)
            {
                return;
            }
            if (remove)
            {
                // Removing with a new delegate works because delegates compare equal when their
                // target and method match.
                c.DragEnter -= new DragEventHandler(OnDragEnter);
                c.DragOver -= new DragEventHandler(OnDragOver);
                c.DragDrop -= new DragEventHandler(OnDragDrop);
            }
            else
            {
                c.DragEnter += new DragEventHandler(OnDragEnter);
                c.DragOver += new DragEventHandler(OnDragOver);
                c.DragDrop += new DragEventHandler(OnDragDrop);
            }
        }

        private void OnDragEnter(object sender, DragEventArgs drgevent)
        {
            ProcessData(sender, drgevent, true);
        }

        private void OnDragOver(object sender, DragEventArgs drgevent)
        {
            ProcessData(sender, drgevent, true);
        }

        private void OnDragDrop(object sender, DragEventArgs drgevent)
        {
            ProcessData(sender, drgevent, false);
        }

        private void ProcessData(object sender, DragEventArgs e, bool isPreview)
        {
            IDataObject d = e.Data;
            // Starts at None so every path that does not set an effect refuses the drop.
            e.Effect = DragDropEffects.None;
            Logging.Verbose("Format=" + string.Join(", ", d.GetFormats(false)));
            object o;
            o = d.GetData(DataFormats.FileDrop);
            if (o != null)
            {
                string[] filesArray = o as string[];
                // An empty array falls to the failure log, the same as a payload of another type.
                if (filesArray != null && filesArray.Length > 0)
                {
                    if (DragDropFiles != null)
                    {
                        var files = new FileInfo[filesArray.Length];
                        for (int i = 0; i < filesArray.Length; i++)
                        {
                            Logging.Verbose("File[{0}]={1}", i, filesArray[i]);
                            files[i] = new FileInfo(filesArray[i]);
                        }
                        var args = new DragDropEventArgs<FileInfo[]>(e, files, isPreview);
                        DragDropFiles(sender, args);
                        // If subscribers leave the effect at None, the handler goes on to check
                        // for a URL.
                        if (args.Effect != DragDropEffects.None)
                        {
                            e.Effect = args.Effect;
                            return;
                        }
                    }
                }
                else
                {
                    Logging.Fail("Unknown type {0}", o);
                }
            }
            o = d.GetData("UniformResourceLocator");
            if (o != null)
            {
                Stream stream = o as Stream;
                if (stream != null)
                {
                    string url;
                    using (var reader = new StreamReader(stream, System.Text.Encoding.Default))
                    {
                        url = reader.ReadToEnd();
                    }
                    // The text is read with Encoding.Default, then the terminating NUL and
                    // surrounding spaces and line breaks are stripped from both ends.
                    url = url.Trim('\0', ' ', '\r', '\n');
                    Logging.Verbose("Url={0}", url);
                    return;
                }
                else
                {
                    Logging.Fail("Unknown type {0}", o);
                }
            }
        }

        /// <summary>
        /// Occurs when non-null file(s) are dropped.
        /// </summary>
        public event EventHandler<DragDropEventArgs<FileInfo[]>> DragDropFiles;
    }
}
