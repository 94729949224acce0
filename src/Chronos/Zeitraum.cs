/*
 * Models a span between Beginn and Ende with containment, intersection, merging and clipping. The
 * constructor swaps reversed bounds unless Forward is false, which is how Intersect and
 * LeererZeitraum keep inverted spans. Any span whose Ende is not after Beginn counts as Empty.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace NORDEREN.Chronos;

[Serializable()]
public class Zeitraum
{
    /// <summary>
    /// The bounds stay inverted, so this span is Empty and any intersection with it is empty.
    /// </summary>
    public static readonly Zeitraum LeererZeitraum = new Zeitraum(DateTime.MaxValue, DateTime.MinValue, false);
    public DateTime Beginn { get; set; }
    public DateTime Ende { get; set; }
    /// <summary>
    /// A zero-length span also counts as empty.
    /// </summary>
    public Boolean Empty => Ende <= Beginn;
    public float Tage => (float)(Ende - Beginn).TotalDays;
    public float Stunden => (float)(Ende - Beginn).TotalHours;
    public Zeitraum(DateTime Beginn, DateTime Ende, Boolean Forward = true)
    {
        this.Beginn = Beginn;
        this.Ende = Ende;

        if (Forward)
        {
            if (Beginn > Ende)
            {
                this.Ende = Beginn;
                this.Beginn = Ende;
            }
        }
    }

    public Zeitraum(Zeitraum z, bool Forward = true)
        : this(z.Beginn, z.Ende, Forward)
    {
    }

    public bool Contains(DateTime dt)
    {
        return Beginn <= dt && Ende >= dt;
    }

    public Zeitraum Intersect(Zeitraum z2)
    {
        // Takes the later start and the earlier end; without overlap this gives an inverted span
        // that reports Empty.
        return new Zeitraum(Beginn < z2.Beginn ? z2.Beginn : Beginn, Ende < z2.Ende ? Ende : z2.Ende, false);

    }

    public List<Zeitraum> Merge(Zeitraum z2)
    {
        if (z2 == null || z2.Empty)
        {
            return [new Zeitraum(this, false)];
        }

        if (Empty)
        {
            return [new Zeitraum(z2, false)];
        }

        // Only strictly disjoint spans are returned separately; spans sharing just an endpoint
        // merge into one.
        if (z2.Beginn > Ende || z2.Ende < Beginn)
        {
            return [new Zeitraum(this, true), new Zeitraum(z2, true)];
        }
        else
        {
            Zeitraum z3 = new Zeitraum(Beginn < z2.Beginn ? Beginn : z2.Beginn, Ende > z2.Ende ? Ende : z2.Ende, true);
            return [z3];
        }
    }

    /// <summary>
    /// Returns the parts of this span inside each allowed span, dropping empty overlaps.
    /// </summary>
    public List<Zeitraum> Cut(params Zeitraum[] Zulaessig)
    {
        List<Zeitraum> ret = new List<Zeitraum>();
        foreach (var item in Zulaessig)
        {
            var _tmp = Intersect(item);
            if (!_tmp.Empty) ret.Add(_tmp);
        }
        return ret;
    }

    public static bool Touching(Zeitraum z1, Zeitraum z2)
    {
        // The third check covers z2 lying entirely inside z1 without touching its bounds.
        return z1.Contains(z2.Beginn) || z1.Contains(z2.Ende) || z2.Contains(z1.Beginn);
    }

    public static bool Touching(DateTime Beginn1, DateTime Ende1, DateTime Beginn2, DateTime Ende2)
    {
        return Touching(new Zeitraum(Beginn1, Ende1), new Zeitraum(Beginn2, Ende2));
    }
}
