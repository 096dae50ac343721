// Stand-in for the report engine's sections (GrapeCity.ActiveReports.SectionReportModel): written from the reports'
// generated code (004), the custom report template and the designer host (011).
namespace GrapeCity.ActiveReports.SectionReportModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public enum SectionType
    {
        ReportHeader,
        PageHeader,
        Detail,
        PageFooter,
        ReportFooter
    }

    /// <summary>
    /// A band of the report, printed once (report header/footer), once per page (page
    /// header/footer) or once per record (detail). Format is raised each time it is printed,
    /// after its bound controls got the current record.
    /// </summary>
    public abstract class Section
    {
        protected Section()
        {
            Controls = new ControlCollection(this);
        }

        public string Name { get; set; }

        public float Height { get; set; }

        public bool CanShrink { get; set; }

        public abstract SectionType Type { get; }

        public ControlCollection Controls { get; }

        public event EventHandler Format;

        internal SectionReport Report { get; set; }

        internal void OnFormat()
        {
            Format?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The printed height: the set height, or the lowest control bottom when none is set.
        /// </summary>
        internal float PrintedHeight
        {
            get { return Height > 0 ? Height : (Controls.Count == 0 ? 0 : Controls.Max(c => c.Top + c.Height)); }
        }
    }

    public class ReportHeader : Section
    {
        public override SectionType Type => SectionType.ReportHeader;
    }

    public class PageHeader : Section
    {
        public override SectionType Type => SectionType.PageHeader;
    }

    public class Detail : Section
    {
        public bool KeepTogether { get; set; }

        public bool RepeatToFill { get; set; }

        public override SectionType Type => SectionType.Detail;
    }

    public class PageFooter : Section
    {
        public override SectionType Type => SectionType.PageFooter;
    }

    public class ReportFooter : Section
    {
        public override SectionType Type => SectionType.ReportFooter;
    }

    /// <summary>
    /// The controls of one section, in the order added; also found by name.
    /// </summary>
    public class ControlCollection : IEnumerable<ARControl>
    {
        private readonly List<ARControl> mControls = new List<ARControl>();
        private readonly Section mOwner;

        internal ControlCollection(Section owner)
        {
            mOwner = owner;
        }

        public int Count => mControls.Count;

        public ARControl this[int index] => mControls[index];

        /// <summary>
        /// The control of that name, or null.
        /// </summary>
        public ARControl this[string name] => mControls.FirstOrDefault(c => c.Name == name);

        public void Add(ARControl control)
        {
            control.Section = mOwner;
            mControls.Add(control);
        }

        public void AddRange(ARControl[] controls)
        {
            foreach (ARControl control in controls)
            {
                Add(control);
            }
        }

        internal void Remove(ARControl control)
        {
            mControls.Remove(control);
        }

        public IEnumerator<ARControl> GetEnumerator()
        {
            return mControls.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The report's sections in print order.
    /// </summary>
    public class SectionCollection : IEnumerable<Section>
    {
        private readonly List<Section> mSections = new List<Section>();
        private readonly SectionReport mOwner;

        internal SectionCollection(SectionReport owner)
        {
            mOwner = owner;
        }

        public int Count => mSections.Count;

        public Section this[int index] => mSections[index];

        public void Add(Section section)
        {
            section.Report = mOwner;
            mSections.Add(section);
        }

        internal void Clear()
        {
            mSections.Clear();
        }

        public IEnumerator<Section> GetEnumerator()
        {
            return mSections.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
