/* The editor's translation catalog, served for /jsi18n/: it holds no translations, so every text shows as written. */
(function (globals) {
    var django = globals.django || (globals.django = {});

    django.catalog = {};
    django.formats = {};

    django.pluralidx = function (count) {
        return count === 1 ? 0 : 1;
    };

    django.gettext = function (msgid) {
        return msgid;
    };

    django.ngettext = function (singular, plural, count) {
        return count === 1 ? singular : plural;
    };

    django.gettext_noop = function (msgid) {
        return msgid;
    };

    django.pgettext = function (context, msgid) {
        return msgid;
    };

    django.npgettext = function (context, singular, plural, count) {
        return count === 1 ? singular : plural;
    };

    django.interpolate = function (fmt, obj, named) {
        if (named) {
            return fmt.replace(/%\(\w+\)s/g, function (match) {
                return String(obj[match.slice(2, -2)]);
            });
        }
        return fmt.replace(/%s/g, function () {
            return String(obj.shift());
        });
    };

    django.get_format = function (formatType) {
        var value = django.formats[formatType];
        return typeof value === 'undefined' ? formatType : value;
    };

    globals.pluralidx = django.pluralidx;
    globals.gettext = django.gettext;
    globals.ngettext = django.ngettext;
    globals.gettext_noop = django.gettext_noop;
    globals.pgettext = django.pgettext;
    globals.npgettext = django.npgettext;
    globals.interpolate = django.interpolate;
    globals.get_format = django.get_format;
}(this));
