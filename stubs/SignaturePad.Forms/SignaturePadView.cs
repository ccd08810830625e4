// Stand-in for the SignaturePad.Forms package (not the real one): the signature pad. Nothing is drawn
// and no image is rendered. The pad keeps its strokes (lists of points); SendStroke does what drawing a
// stroke with a finger does; GetImageStreamAsync gives the strokes written out as text, not an image.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { None, Jpeg, Png }

    public class SignaturePadView : Grid
    {
        private readonly List<Point[]> m_lstStrokes = new List<Point[]>();

        public Color StrokeColor { get; set; } = Color.Black;
        public float StrokeWidth { get; set; } = 2f;

        public bool IsBlank { get { return m_lstStrokes.Count == 0; } }

        // Every stroke drawn, in order. Setting it replaces them.
        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get { return m_lstStrokes.Select(arrStroke => (IEnumerable<Point>)arrStroke).ToList(); }
            set
            {
                m_lstStrokes.Clear();
                if (value != null)
                    foreach (IEnumerable<Point> iePoints in value)
                        if (iePoints != null)
                            m_lstStrokes.Add(iePoints.ToArray());
                OnPropertyChanged(nameof(Strokes));
            }
        }

        // The points of all the strokes, in order.
        public IEnumerable<Point> Points
        {
            get { return m_lstStrokes.SelectMany(arrStroke => arrStroke).ToList(); }
        }

        public event EventHandler StrokeCompleted;
        public event EventHandler Cleared;

        // What drawing one stroke on the pad does: the stroke is kept and StrokeCompleted is raised.
        public void SendStroke(IEnumerable<Point> iePoints)
        {
            if (!IsEnabled || iePoints == null)
                return;
            m_lstStrokes.Add(iePoints.ToArray());
            OnPropertyChanged(nameof(Strokes));
            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        // What the pad's clear button does.
        public void Clear()
        {
            m_lstStrokes.Clear();
            OnPropertyChanged(nameof(Strokes));
            Cleared?.Invoke(this, EventArgs.Empty);
        }

        // Not an image: null when the pad is blank, otherwise the strokes as UTF-8 text, one stroke a
        // line of "x,y" points separated by spaces (invariant culture).
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat imageFormat, bool shouldCrop = true, bool keepAspectRatio = true)
        {
            if (IsBlank)
                return Task.FromResult<Stream>(null);
            StringBuilder sbText = new StringBuilder();
            foreach (Point[] arrStroke in m_lstStrokes)
                sbText.AppendLine(string.Join(" ", arrStroke.Select(p => p.X.ToString("R", CultureInfo.InvariantCulture) + "," + p.Y.ToString("R", CultureInfo.InvariantCulture))));
            return Task.FromResult<Stream>(new MemoryStream(Encoding.UTF8.GetBytes(sbText.ToString())));
        }
    }
}
