// Page script that Converter appends to the loaded page. Written for Internet Explorer 8
// standards mode (ES3); every value goes back to the converter as a JSON string.

var converter_imageData = [];
var converter_textData = [];

// Gets the Internet Explorer version from the user agent; -1 when it is no IE.
function converter_getInternetExplorerVersion() {
    var ua = navigator.userAgent;
    var match = /MSIE ([0-9]+(\.[0-9]+)?)/.exec(ua) || /Trident\/.*rv:([0-9]+(\.[0-9]+)?)/.exec(ua);
    return match ? parseFloat(match[1]) : -1;
}

function converter_style(el) {
    return el.currentStyle || window.getComputedStyle(el, null);
}

// Gets the page position and laid-out size of an element's box, in whole pixels.
function converter_box(el, data) {
    var rect = el.getBoundingClientRect();
    var doc = document.documentElement, body = document.body;
    var scrollX = window.pageXOffset || doc.scrollLeft || body.scrollLeft || 0;
    var scrollY = window.pageYOffset || doc.scrollTop || body.scrollTop || 0;
    data.X = Math.round(rect.left + scrollX);
    data.Y = Math.round(rect.top + scrollY);
    data.Width = Math.round(rect.right - rect.left);
    data.Height = Math.round(rect.bottom - rect.top);
    return data;
}

// Gives "#rrggbb" for a colour, "0" for a transparent one.
function converter_color(value) {
    var match, result = '#', i, part;
    value = String(value).toLowerCase();
    if (value == 'transparent') {
        return '0';
    }
    match = /^#([0-9a-f])([0-9a-f])([0-9a-f])$/.exec(value);
    if (match) {
        return '#' + match[1] + match[1] + match[2] + match[2] + match[3] + match[3];
    }
    match = /^rgba?\(\s*([0-9.]+)\s*,\s*([0-9.]+)\s*,\s*([0-9.]+)\s*(,\s*([0-9.]+)\s*)?\)$/.exec(value);
    if (!match) {
        return value;
    }
    if (match[5] !== undefined && match[5] !== '' && parseFloat(match[5]) == 0) {
        return '0';
    }
    for (i = 1; i <= 3; i++) {
        part = Math.round(parseFloat(match[i])).toString(16);
        result += part.length < 2 ? '0' + part : part;
    }
    return result;
}

// Resolves a URL against the page's address.
function converter_absolute(url) {
    var a = document.createElement('a');
    a.href = url;
    return a.href;
}

function converter_media(el, tag) {
    var sources;
    if (tag == 'OBJECT') {
        return el.getAttribute('data');
    }
    if (tag == 'VIDEO' && !el.getAttribute('src')) {
        sources = el.getElementsByTagName('source');
        return sources.length ? sources[0].getAttribute('src') : '';
    }
    return el.getAttribute('src');
}

function converter_walk(el) {
    var tag = el.nodeName.toUpperCase(), text = '', style, node, i;
    if (tag == 'SCRIPT' || tag == 'STYLE' || tag == 'TITLE') {
        return;
    }
    if (tag == 'IMG' || tag == 'VIDEO' || tag == 'EMBED' || tag == 'OBJECT') {
        converter_imageData.push(converter_box(el, {
            Id: el.id || String(converter_imageData.length + 1),
            IsVideoZone: tag != 'IMG',
            Src: converter_absolute(converter_media(el, tag))
        }));
        return;
    }
    for (i = 0; i < el.childNodes.length; i++) {
        node = el.childNodes[i];
        if (node.nodeType == 3) {
            text += node.nodeValue;
        }
    }
    text = text.replace(/\s+/g, ' ').replace(/^ | $/g, '');
    if (text) {
        style = converter_style(el);
        converter_textData.push(converter_box(el, {
            Text: text,
            FontStyle: style.fontStyle,
            FontVariant: style.fontVariant,
            FontWeight: String(style.fontWeight),
            FontSize: style.fontSize,
            LineHeight: style.lineHeight,
            FontFamily: style.fontFamily,
            Color: converter_color(style.color),
            BackgroundColor: converter_color(style.backgroundColor),
            Opacity: style.opacity
        }));
    }
    for (i = 0; i < el.childNodes.length; i++) {
        if (el.childNodes[i].nodeType == 1) {
            converter_walk(el.childNodes[i]);
        }
    }
}

// Walks the document once and gathers its zones and text blocks.
function converter_init() {
    converter_imageData = [];
    converter_textData = [];
    converter_walk(document.body);
}

function converter_getImageData() {
    return JSON.stringify(converter_imageData);
}

function converter_getTextData() {
    return JSON.stringify(converter_textData);
}

// Gives a body size in pixels where the page's style sets it, else 0: a size that the page
// does not set is the same as the one that 'auto' gives.
function converter_bodySize(body, name) {
    var old = body.style[name], value, auto;
    value = converter_style(body)[name];
    body.style[name] = 'auto';
    auto = converter_style(body)[name];
    body.style[name] = old;
    return value != auto && /px$/.test(value) ? Math.round(parseFloat(value)) : 0;
}

function converter_getBodyData() {
    var body = document.body;
    return JSON.stringify({
        Width: converter_bodySize(body, 'width'),
        Height: converter_bodySize(body, 'height'),
        BgColor: converter_color(converter_style(body).backgroundColor)
    });
}
