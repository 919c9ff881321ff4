/*
 * STAND-IN for Onbon's BX_IV.dll (the BX-5 LED controller SDK) and for the controller itself.
 * The real DLL is Windows-only and talks to a controller on the network; neither can be had here.
 * This library keeps the SDK's tables (screens, their programs and areas) with their rules, and
 * reduces each controller to state kept per ip:port in this process. GetScreenStatus writes that
 * state into the screen's status file as an INI file. Only the functions LEDEngine calls are here.
 * Built into libBX_IV.so by src/LEDEngine.csproj.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define ERR_OK 0x00
#define ERR_AREA_TYPE 0xF7
#define ERR_SCREEN_EXISTS 0xF8
#define ERR_FILE 0xF9
#define ERR_AREA 0xFA
#define ERR_PROGRAM 0xFB
#define ERR_SCREEN 0xFC
#define ERR_OTHER 0xFF

enum { AREA_TEXT, AREA_TIME };

typedef struct area {
    int kind, x, y, width, height;
    int has_file;              /* a file (text area) or a format (time area) was given */
    char file[1024], font[128];
    int single, align, font_size, bold, color, stunt, speed, show_time;
    int use_ymd, ymd_style, use_week, week_style, use_hms, hms_style;
    struct area *next;
} area;

typedef struct program {
    area *areas;
    struct program *next;
} program;

typedef struct screen {
    int no, params[8];         /* control type, width, height, screen type, pixel mode, data DA, data OE, row order */
    char address[300], status_file[1024];
    int timer[12];
    program *programs;
    struct screen *next;
} screen;

typedef struct controller {
    char address[300];
    int params_loaded, params[8];
    int power;                 /* -1 never set, 0 off, 1 on */
    int timer_set, timer[12];
    char clock[32];
    int programs;
    char *areas;               /* the last program's areas, as INI sections */
    struct controller *next;
} controller;

static screen *screens;
static controller *controllers;

static screen *find_screen(int no)
{
    screen *s;
    for (s = screens; s; s = s->next)
        if (s->no == no) return s;
    return NULL;
}

static program *find_program(screen *s, int ord)
{
    program *p = s ? s->programs : NULL;
    for (; p && ord > 0; ord--) p = p->next;
    return ord < 0 ? NULL : p;
}

static area *find_area(program *p, int ord)
{
    area *a = p->areas;
    for (; a && ord > 0; ord--) a = a->next;
    return ord < 0 ? NULL : a;
}

static controller *controller_of(screen *s)
{
    controller *c;
    for (c = controllers; c; c = c->next)
        if (strcmp(c->address, s->address) == 0) return c;
    c = calloc(1, sizeof *c);
    snprintf(c->address, sizeof c->address, "%s", s->address);
    c->power = -1;
    c->next = controllers;
    controllers = c;
    return c;
}

static void free_screen(screen *s)
{
    while (s->programs) {
        program *p = s->programs;
        s->programs = p->next;
        while (p->areas) {
            area *a = p->areas;
            p->areas = a->next;
            free(a);
        }
        free(p);
    }
    free(s);
}

int Initialize(void *app, void *callback)
{
    return ERR_OK;
}

int Uninitialize(void)
{
    while (screens) {
        screen *s = screens;
        screens = s->next;
        free_screen(s);
    }
    return ERR_OK;
}

int AddScreen(int controlType, int screenNo, int sendMode, int width, int height, int screenType, int pixelMode,
              int dataDA, int dataOE, int rowOrder, int dataFlow, int freqPar, const char *com, int baud,
              const char *ip, int port, int staticIpMode, int serverMode, const char *barcode, const char *networkId,
              const char *serverIp, int serverPort, const char *serverUser, const char *serverPassword,
              const char *wifiIp, int wifiPort, const char *gprsIp, int gprsPort, const char *gprsId,
              const char *screenStatusFile)
{
    screen *s;
    int i, params[8] = { controlType, width, height, screenType, pixelMode, dataDA, dataOE, rowOrder };
    if (find_screen(screenNo)) return ERR_SCREEN_EXISTS;
    s = calloc(1, sizeof *s);
    s->no = screenNo;
    memcpy(s->params, params, sizeof params);
    snprintf(s->address, sizeof s->address, "%s:%d", ip ? ip : "", port);
    snprintf(s->status_file, sizeof s->status_file, "%s", screenStatusFile ? screenStatusFile : "");
    for (i = 0; i < 12; i++) s->timer[i] = 255;
    s->next = screens;
    screens = s;
    return ERR_OK;
}

int DeleteScreen(int screenNo)
{
    screen **link;
    for (link = &screens; *link; link = &(*link)->next) {
        if ((*link)->no == screenNo) {
            screen *s = *link;
            *link = s->next;
            free_screen(s);
            return ERR_OK;
        }
    }
    return ERR_SCREEN;
}

int AddScreenProgram(int screenNo, int programType, int playLength, int startYear, int startMonth, int startDay,
                     int endYear, int endMonth, int endDay, int mon, int tue, int wed, int thu, int fri, int sat,
                     int sun, int startHour, int startMinute, int endHour, int endMinute)
{
    screen *s = find_screen(screenNo);
    program **link;
    if (!s) return ERR_SCREEN;
    for (link = &s->programs; *link; link = &(*link)->next) ;
    *link = calloc(1, sizeof **link);
    return ERR_OK;
}

static int add_area(int screenNo, int programOrd, int kind, int x, int y, int width, int height)
{
    screen *s = find_screen(screenNo);
    program *p = find_program(s, programOrd);
    area **link;
    if (!s) return ERR_SCREEN;
    if (!p) return ERR_PROGRAM;
    if (x + width > s->params[1] || y + height > s->params[2]) return ERR_OTHER;
    for (link = &p->areas; *link; link = &(*link)->next) ;
    *link = calloc(1, sizeof **link);
    (*link)->kind = kind;
    (*link)->x = x;
    (*link)->y = y;
    (*link)->width = width;
    (*link)->height = height;
    return ERR_OK;
}

/* The area of that kind, or an error code in *err. */
static area *get_area(int screenNo, int programOrd, int areaOrd, int kind, int *err)
{
    screen *s = find_screen(screenNo);
    program *p = find_program(s, programOrd);
    area *a = p ? find_area(p, areaOrd) : NULL;
    *err = !s ? ERR_SCREEN : !p ? ERR_PROGRAM : !a ? ERR_AREA : a->kind != kind ? ERR_AREA_TYPE : ERR_OK;
    return *err ? NULL : a;
}

/* What both kinds of area file set. */
static void set_font(area *a, const char *fontName, int single, int align, int fontSize, int bold, int color)
{
    a->has_file = 1;
    snprintf(a->font, sizeof a->font, "%s", fontName ? fontName : "");
    a->single = single;
    a->align = align;
    a->font_size = fontSize;
    a->bold = bold;
    a->color = color;
}

int AddScreenProgramBmpTextArea(int screenNo, int programOrd, int x, int y, int width, int height)
{
    return add_area(screenNo, programOrd, AREA_TEXT, x, y, width, height);
}

int AddScreenProgramTimeArea(int screenNo, int programOrd, int x, int y, int width, int height)
{
    return add_area(screenNo, programOrd, AREA_TIME, x, y, width, height);
}

int AddScreenProgramAreaBmpTextFile(int screenNo, int programOrd, int areaOrd, const char *fileName, int showSingle,
                                    int align, const char *fontName, int fontSize, int bold, int fontColor,
                                    int stunt, int runSpeed, int showTime)
{
    int err;
    area *a = get_area(screenNo, programOrd, areaOrd, AREA_TEXT, &err);
    FILE *f;
    if (!a) return err;
    if (!fileName || !(f = fopen(fileName, "rb"))) return ERR_FILE;
    fclose(f);
    set_font(a, fontName, showSingle, align, fontSize, bold, fontColor);
    snprintf(a->file, sizeof a->file, "%s", fileName);
    a->stunt = stunt;
    a->speed = runSpeed;
    a->show_time = showTime;
    return ERR_OK;
}

int AddScreenProgramTimeAreaFile(int screenNo, int programOrd, int areaOrd, const char *inputText,
                                 const char *fontName, int single, int align, int fontSize, int bold, int italic,
                                 int underline, int useText, int textColor, int useYmd, int ymdStyle, int ymdColor,
                                 int useWeek, int weekStyle, int weekColor, int useHms, int hmsStyle, int hmsColor,
                                 int autoSet)
{
    int err;
    area *a = get_area(screenNo, programOrd, areaOrd, AREA_TIME, &err);
    if (!a) return err;
    set_font(a, fontName, single, align, fontSize, bold, textColor);
    a->use_ymd = useYmd;
    a->ymd_style = ymdStyle;
    a->use_week = useWeek;
    a->week_style = weekStyle;
    a->use_hms = useHms;
    a->hms_style = hmsStyle;
    return ERR_OK;
}

int SetScreenTimerPowerONOFF(int screenNo, int on1h, int on1m, int off1h, int off1m, int on2h, int on2m,
                             int off2h, int off2m, int on3h, int on3m, int off3h, int off3m)
{
    screen *s = find_screen(screenNo);
    int values[12] = { on1h, on1m, off1h, off1m, on2h, on2m, off2h, off2m, on3h, on3m, off3h, off3m };
    if (!s) return ERR_SCREEN;
    memcpy(s->timer, values, sizeof values);
    return ERR_OK;
}

/* A growing text buffer. */
typedef struct { char *text; size_t len, cap; } buffer;

static void put(buffer *b, const char *format, ...)
{
    va_list args;
    int n;
    va_start(args, format);
    n = vsnprintf(NULL, 0, format, args);
    va_end(args);
    if (b->len + n + 1 > b->cap) {
        b->cap = (b->len + n + 1) * 2;
        b->text = realloc(b->text, b->cap);
    }
    va_start(args, format);
    vsnprintf(b->text + b->len, n + 1, format, args);
    va_end(args);
    b->len += n;
}

/* Appends one code point as UTF-8. */
static void put_utf8(buffer *b, unsigned int c)
{
    if (c < 0x80) put(b, "%c", c);
    else if (c < 0x800) put(b, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
    else if (c < 0x10000) put(b, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
    else put(b, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
}

/* Writes a text file's lines as line1=, line2=, ...; UTF-16LE with a BOM is turned into UTF-8. */
static void put_text(buffer *b, const unsigned char *data, long size)
{
    buffer text = { 0 };
    long i;
    int lines = 1;
    if (size >= 2 && data[0] == 0xFF && data[1] == 0xFE) {
        for (i = 2; i + 1 < size; i += 2) {
            unsigned int c = data[i] | data[i + 1] << 8;
            if (c >= 0xD800 && c < 0xDC00 && i + 3 < size) {
                c = 0x10000 + ((c - 0xD800) << 10) + ((data[i + 2] | data[i + 3] << 8) - 0xDC00);
                i += 2;
            }
            put_utf8(&text, c);
        }
    } else {
        for (i = 0; i < size; i++) put(&text, "%c", data[i]);
    }
    put(b, "line1=");
    for (i = 0; i < (long)text.len; i++) {
        if (text.text[i] == '\r') continue;
        if (text.text[i] == '\n') put(b, "\nline%d=", ++lines);
        else put(b, "%c", text.text[i]);
    }
    put(b, "\nlines=%d\n", lines);
    free(text.text);
}

/* The program's areas as INI sections, with each file read now. */
static int render_areas(program *p, buffer *b)
{
    area *a;
    int ord = 0;
    for (a = p ? p->areas : NULL; a; a = a->next, ord++) {
        put(b, "[Area%d]\nkind=%s\nx=%d\ny=%d\nwidth=%d\nheight=%d\n", ord, a->kind == AREA_TEXT ? "text" : "time",
            a->x, a->y, a->width, a->height);
        if (!a->has_file) {
            put(b, "content=none\n");
        } else if (a->kind == AREA_TIME) {
            put(b, "color=0x%06X\nfont=%s\nfontsize=%d\ndate=%d\ndatestyle=%d\nweek=%d\nweekstyle=%d\ntime=%d\ntimestyle=%d\n",
                a->color, a->font, a->font_size, a->use_ymd, a->ymd_style, a->use_week, a->week_style, a->use_hms,
                a->hms_style);
        } else {
            FILE *f = fopen(a->file, "rb");
            unsigned char *data;
            long size;
            const char *ext = strrchr(a->file, '.'), *name = strrchr(a->file, '/');
            if (!f) return ERR_FILE;
            fseek(f, 0, SEEK_END);
            size = ftell(f);
            rewind(f);
            data = malloc(size + 1);
            size = (long)fread(data, 1, size, f);
            fclose(f);
            put(b, "color=0x%06X\neffect=%d\nspeed=%d\nshowtime=%d\nsingleline=%d\nfont=%s\nfontsize=%d\n",
                a->color, a->stunt, a->speed, a->show_time, a->single, a->font, a->font_size);
            if (ext && strcasecmp(ext, ".txt") == 0) put_text(b, data, size);
            else put(b, "image=%s\nimagebytes=%ld\n", name ? name + 1 : a->file, size);
            free(data);
        }
    }
    return ERR_OK;
}

int SendScreenInfo(int screenNo, int command, int reserved)
{
    screen *s = find_screen(screenNo);
    controller *c;
    if (!s) return ERR_SCREEN;
    c = controller_of(s);
    switch (command) {
    case 41471:
        memcpy(c->params, s->params, sizeof c->params);
        c->params_loaded = 1;
        return ERR_OK;
    case 41456: {
        buffer b = { 0 };
        program *p, *last = NULL;
        int count = 0, err;
        for (p = s->programs; p; p = p->next, count++) last = p;
        if ((err = render_areas(last, &b)) != ERR_OK) {
            free(b.text);
            return err;
        }
        free(c->areas);
        c->areas = b.text;
        c->programs = count;
        return ERR_OK;
    }
    case 41727:
    case 41726:
        c->power = command == 41727;
        return ERR_OK;
    case 41725:
        memcpy(c->timer, s->timer, sizeof c->timer);
        c->timer_set = 1;
        return ERR_OK;
    case 41724:
        c->timer_set = 0;
        return ERR_OK;
    case 41723: {
        time_t now = time(NULL);
        strftime(c->clock, sizeof c->clock, "%Y-%m-%d %H:%M:%S", localtime(&now));
        return ERR_OK;
    }
    default:
        return ERR_OTHER;
    }
}

int GetScreenStatus(int screenNo, int sendMode)
{
    static const char *names[8] = { "controltype", "width", "height", "screentype", "pixelmode", "datada", "dataoe",
                                    "roworder" };
    screen *s = find_screen(screenNo);
    controller *c;
    FILE *f;
    int i;
    if (!s) return ERR_SCREEN;
    c = controller_of(s);
    if (!(f = fopen(s->status_file, "w"))) return ERR_OTHER;
    fprintf(f, "[Controller]\naddress=%s\n[Parameters]\nloaded=%d\n", c->address, c->params_loaded);
    for (i = 0; c->params_loaded && i < 8; i++) fprintf(f, "%s=%d\n", names[i], c->params[i]);
    fprintf(f, "[Power]\npower=%s\n[Timer]\ntimer=%s\n", c->power < 0 ? "unknown" : c->power ? "on" : "off",
            c->timer_set ? "set" : "none");
    for (i = 0; c->timer_set && i < 3; i++)
        fprintf(f, "on%d=%02d:%02d\noff%d=%02d:%02d\n", i + 1, c->timer[i * 4], c->timer[i * 4 + 1], i + 1,
                c->timer[i * 4 + 2], c->timer[i * 4 + 3]);
    fprintf(f, "[Clock]\nclock=%s\n[Program]\nprograms=%d\n%s", c->clock[0] ? c->clock : "unset", c->programs,
            c->areas ? c->areas : "");
    fclose(f);
    return ERR_OK;
}
