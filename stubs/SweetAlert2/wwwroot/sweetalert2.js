// Stand-in for the SweetAlert2 dialog script used by CurrieTechnologies.Razor.SweetAlert2.
// Defines window.gardanorSweetAlert2.fire(options) -> Promise<string>:
//  - toast (options.toast): shown in a corner with its confirm button; as SweetAlert2 without a timer, it stays
//    until that button is clicked and resolves "true" then;
//  - dialog: modal with icon, title, text, confirm button and (showCancelButton) cancel button;
//    resolves "true" on confirm, "" on cancel, Escape or a click on the backdrop.
(function () {
  "use strict";

  var CSS_NAME = "sweetalert2.css";
  var GLYPHS = { success: "\u2713", error: "\u2715", warning: "!", info: "i", question: "?" };

  // Adds the stylesheet next to this script when the host page did not list it.
  var scriptSrc = (document.currentScript && document.currentScript.src) || "";
  var cssChecked = false;
  function ensureCss() {
    if (cssChecked) return;
    cssChecked = true;
    var links = document.querySelectorAll("link[rel=stylesheet]");
    for (var i = 0; i < links.length; i++) {
      if ((links[i].getAttribute("href") || "").indexOf(CSS_NAME) >= 0) return;
    }
    if (!scriptSrc) return;
    var link = document.createElement("link");
    link.rel = "stylesheet";
    link.href = scriptSrc.replace(/[^/]*$/, CSS_NAME);
    document.head.appendChild(link);
  }

  function el(tag, cls, text) {
    var e = document.createElement(tag);
    if (cls) e.className = cls;
    if (text !== undefined && text !== null) e.textContent = String(text);
    return e;
  }

  function iconEl(icon) {
    if (!icon || !GLYPHS[icon]) return null;
    var i = el("div", "swal2-icon swal2-icon-" + icon, GLYPHS[icon]);
    i.setAttribute("aria-hidden", "true");
    return i;
  }

  function toastContainer() {
    var c = document.querySelector(".swal2-toast-container");
    if (!c) {
      c = el("div", "swal2-toast-container");
      document.body.appendChild(c);
    }
    return c;
  }

  function showToast(o) {
    var t = el("div", "swal2-popup swal2-toast");
    t.setAttribute("role", "alert");
    var ic = iconEl(o.icon);
    if (ic) t.appendChild(ic);
    var body = el("div", "swal2-toast-body");
    if (o.title) body.appendChild(el("div", "swal2-title", o.title));
    if (o.text) body.appendChild(el("div", "swal2-html-container", o.text));
    t.appendChild(body);
    var confirm = el("button", "swal2-confirm", o.confirmButtonText || "OK");
    confirm.type = "button";
    if (o.confirmButtonColor) confirm.style.backgroundColor = o.confirmButtonColor;
    t.appendChild(confirm);
    toastContainer().appendChild(t);
    return new Promise(function (resolve) {
      confirm.addEventListener("click", function () {
        if (t.parentNode) t.parentNode.removeChild(t);
        resolve("true");
      });
    });
  }

  function showDialog(o) {
    return new Promise(function (resolve) {
      var backdrop = el("div", "swal2-container swal2-backdrop-show");
      var popup = el("div", "swal2-popup swal2-modal");
      popup.setAttribute("role", "dialog");
      popup.setAttribute("aria-modal", "true");
      var ic = iconEl(o.icon);
      if (ic) popup.appendChild(ic);
      if (o.title) popup.appendChild(el("h2", "swal2-title", o.title));
      if (o.text) popup.appendChild(el("div", "swal2-html-container", o.text));

      var actions = el("div", "swal2-actions");
      var confirm = el("button", "swal2-confirm", o.confirmButtonText || "OK");
      confirm.type = "button";
      if (o.confirmButtonColor) confirm.style.backgroundColor = o.confirmButtonColor;
      actions.appendChild(confirm);
      var cancel = null;
      if (o.showCancelButton) {
        cancel = el("button", "swal2-cancel", o.cancelButtonText || "Cancel");
        cancel.type = "button";
        if (o.cancelButtonColor) cancel.style.backgroundColor = o.cancelButtonColor;
        actions.appendChild(cancel);
      }
      popup.appendChild(actions);
      backdrop.appendChild(popup);

      var finished = false;
      function finish(value) {
        if (finished) return;
        finished = true;
        document.removeEventListener("keydown", onKey, true);
        if (backdrop.parentNode) backdrop.parentNode.removeChild(backdrop);
        resolve(value);
      }
      function onKey(e) {
        if (e.key === "Escape") { e.preventDefault(); finish(""); }
      }
      confirm.addEventListener("click", function () { finish("true"); });
      if (cancel) cancel.addEventListener("click", function () { finish(""); });
      backdrop.addEventListener("click", function (e) { if (e.target === backdrop) finish(""); });
      document.addEventListener("keydown", onKey, true);

      document.body.appendChild(backdrop);
      try { confirm.focus(); } catch (e) { /* ignore */ }
    });
  }

  window.gardanorSweetAlert2 = {
    fire: function (options) {
      ensureCss();
      var o = options || {};
      return o.toast ? showToast(o) : showDialog(o);
    }
  };
})();
