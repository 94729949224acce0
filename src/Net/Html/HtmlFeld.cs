/*
 * Renders simple HTML form fields. The abstract base holds the name, ID and label text and
 * supplies the label and the id/name markup. Each subclass builds its element in Render and
 * appends HtmlTrenner. Names, IDs and values are HTML-encoded, but HtmlTrenner is written raw.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace NORDEREN.Net.Html
{
    public abstract class HtmlFeld
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string LabelText { get; set; }

        /// <summary>
        /// This markup is written unencoded after each field; by default it is a line break.
        /// </summary>
        public string HtmlTrenner = "<br />";

        public HtmlFeld(string Name, string ID)
        {
            this.Name = Name;
            this.ID = ID;
        }

        public HtmlFeld(string NameOrID) : this(NameOrID, NameOrID) { }

        /// <summary>
        /// Without arguments, a new GUID string serves as both name and ID, so each such field gets
        /// a distinct id.
        /// </summary>
        public HtmlFeld() : this(Guid.NewGuid().ToString()) { }
        protected string renderLabel()
        {
            // LabelText falls back to Name when it is null.
            return string.Format("<label for='{0}'>{1}</label> ", WebUtility.HtmlEncode(ID), WebUtility.HtmlEncode(LabelText ?? Name));
        }
        protected string IDundName()
        {
            // Both the id and the name attribute take the ID; Name only reaches the label.
            return string.Format("id='{0}' name='{0}'", WebUtility.HtmlEncode(ID));
        }
        public abstract string Render();
    }

    public class TextFeld : HtmlFeld
    {
        public string Default { get; set; }

        public TextFeld(string Name, string ID) : base(Name, ID) { }
        public TextFeld(string NameOrID) : base(NameOrID) { }
        public TextFeld() : base() { }

        public override string Render()
        {
            string rtn = "";

            rtn += renderLabel();

            // A null Default is encoded to null and prints as an empty value.
            rtn += string.Format("<input type='text' {0} value='{1}' />{2}", IDundName(), WebUtility.HtmlEncode(Default), HtmlTrenner);

            return rtn;
        }
    }

    public class Werteliste : HtmlFeld
    {
        public enum Feldtyp { Dropdown, Listbox }

        public Werteliste.Feldtyp Typ { get; set; }
        public IDictionary<string, string> Werte { get; set; }


        public Werteliste(string Name, string ID) : base(Name, ID) { }
        public Werteliste(string NameOrID) : base(NameOrID) { }
        public Werteliste() : base() { }

        public override string Render()
        {
            StringBuilder rtn = new StringBuilder();

            rtn.Append(renderLabel());

            // Dropdown adds size='1', while Listbox adds no size attribute.
            rtn.AppendFormat("<select {0} {1}>", IDundName(), this.Typ == Werteliste.Feldtyp.Dropdown ? "size='1'" : "");
            // Werte must be set before Render is called, and the options follow the dictionary's
            // enumeration order.
            foreach (var key in Werte.Keys)
                rtn.AppendFormat("<option value='{0}'>{1}</option>", WebUtility.HtmlEncode(key), WebUtility.HtmlEncode(Werte[key]));
            rtn.AppendFormat("</select>{0}", HtmlTrenner);

            return rtn.ToString();
        }
    }
}
