/* Stand-in for cmapl_api.dll, the native library odct's CmaplWrapper calls to read a clustered
 * node's statistics archive (ccma). No registry serves it; this reads the archive as the stand-in
 * storage system writes it (stubs/StorageSystem/Archives.cs), in this layout of their own:
 *
 * <base>.ccma.gz, beside the <base>.ccma path odct passes: gzip'd text, one record a line, fields
 * separated by single spaces, values without spaces (a histogram's buckets joined by '|'):
 *   counter <object> <counter> <period ms>[,<period ms>...]     a counter and the periods it is sampled at
 *   sample <object> <period ms> <unix ms> <instance> <counter>=<value>...   one instance at one sample
 *
 * get_counters: the comma-separated names of the object's counters sampled at any of the periods,
 *   in the archive's order, as a malloc'd string; NULL when the archive can't be read.
 * get_csv: writes out_file_path: "timestamp,instance,<counters>", then a row for each sample at the
 *   period of one of the num_objects comma-separated objects, with its values of the named counters
 *   (empty where a sample has none). Writes nothing when the archive can't be read. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <zlib.h>

#define LINE_MAX_LENGTH 65536

static gzFile open_archive(const char *ccma_path)
{
    size_t length = strlen(ccma_path);
    char *gz_path = malloc(length + 4);
    gzFile archive;
    memcpy(gz_path, ccma_path, length);
    strcpy(gz_path + length, ".gz");
    archive = gzopen(gz_path, "rb");
    free(gz_path);
    return archive;
}

/* Splits a line in place into at most max fields; answers how many. */
static int split(char *line, char separator, char **fields, int max)
{
    int count = 0;
    char *end;
    line[strcspn(line, "\r\n")] = '\0';
    while (count < max) {
        fields[count++] = line;
        end = strchr(line, separator);
        if (end == NULL) break;
        *end = '\0';
        line = end + 1;
    }
    return count;
}

static int in_list(const char *name, const char *list, int max)
{
    size_t length = strlen(name);
    while (max-- > 0 && list != NULL) {
        if (strncmp(list, name, length) == 0 && (list[length] == ',' || list[length] == '\0')) return 1;
        list = strchr(list, ',');
        if (list != NULL) list++;
    }
    return 0;
}

char *get_counters(const char *in_file_path, const char *objectname, int num_frequencies, int *frequency)
{
    gzFile archive = open_archive(in_file_path);
    char *line, *fields[4], *names, *period;
    size_t used = 0;
    int i, sampled;
    if (archive == NULL) return NULL;
    line = malloc(LINE_MAX_LENGTH);
    names = calloc(1, 1);
    while (gzgets(archive, line, LINE_MAX_LENGTH) != NULL) {
        if (split(line, ' ', fields, 4) < 4 || strcmp(fields[0], "counter") != 0 || strcmp(fields[1], objectname) != 0) continue;
        sampled = 0;
        for (period = fields[3]; period != NULL && !sampled; period = strchr(period, ',') ? strchr(period, ',') + 1 : NULL)
            for (i = 0; i < num_frequencies; i++)
                if (atoi(period) == frequency[i]) sampled = 1;
        if (!sampled) continue;
        names = realloc(names, used + strlen(fields[2]) + 2);
        used += sprintf(names + used, "%s%s", used > 0 ? "," : "", fields[2]);
    }
    gzclose(archive);
    free(line);
    return names;
}

void get_csv(const char *in_file_path, const char *out_file_path, const char *objectname, int num_objects,
             const char *counters_str, const char *num_counters, int frequency)
{
    gzFile archive = open_archive(in_file_path);
    int count = atoi(num_counters), i, j, values;
    char *counters, **names, *line, *fields[4096], *value;
    size_t length;
    FILE *csv;
    if (archive == NULL) return;
    csv = fopen(out_file_path, "w");
    if (csv == NULL) {
        gzclose(archive);
        return;
    }
    counters = strdup(counters_str);
    names = malloc(sizeof(char *) * (count > 0 ? count : 1));
    count = split(counters, ',', names, count);
    fprintf(csv, "timestamp,instance");
    for (i = 0; i < count; i++) fprintf(csv, ",%s", names[i]);
    fprintf(csv, "\n");
    line = malloc(LINE_MAX_LENGTH);
    while (gzgets(archive, line, LINE_MAX_LENGTH) != NULL) {
        values = split(line, ' ', fields, 4096);
        if (values < 5 || strcmp(fields[0], "sample") != 0 || !in_list(fields[1], objectname, num_objects)
            || atoi(fields[2]) != frequency) continue;
        fprintf(csv, "%s,%s", fields[3], fields[4]);
        for (i = 0; i < count; i++) {
            value = "";
            length = strlen(names[i]);
            for (j = 5; j < values; j++)
                if (strncmp(fields[j], names[i], length) == 0 && fields[j][length] == '=') value = fields[j] + length + 1;
            fprintf(csv, ",%s", value);
        }
        fprintf(csv, "\n");
    }
    fclose(csv);
    gzclose(archive);
    free(line);
    free(names);
    free(counters);
}
